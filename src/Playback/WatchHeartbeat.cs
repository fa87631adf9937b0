using System.Diagnostics;

using System.Windows.Threading;

using Renteno.Network;



namespace Renteno.Playback;



/// <summary>

/// The watch-heartbeat timer: feeds <see cref="WatchBeatClock"/> from the

/// player every <see cref="SampleEvery"/> and sends a beat whenever the

/// clock says one is owed.

/// </summary>

public sealed class WatchHeartbeat

{

    /// <summary>How often the player is read and the clock fed.</summary>

    public static readonly TimeSpan SampleEvery = TimeSpan.FromSeconds(5);



    private readonly Func<(bool playing, long ms)> _sample;

    private readonly Func<WatchSubject?> _subject;

    private readonly WatchBeatClock _clock = new();

    private readonly DispatcherTimer _timer = new() { Interval = SampleEvery };

    private readonly Stopwatch _since = new();



    public WatchHeartbeat(Func<(bool playing, long ms)> sample, Func<WatchSubject?> subject)

    {

        _sample = sample;

        _subject = subject;

        _timer.Tick += OnTick;

    }



    public void Start()

    {

        // Returning here keeps a second Start from discarding the time already measured.
        if (_timer.IsEnabled) return;

        _since.Restart();

        _timer.Start();

    }



    public void Stop()

    {

        _timer.Stop();

        // The clock is cleared so a later Start does not count a position jump across the pause.
        _clock.Reset();

    }



    private void OnTick(object? sender, EventArgs e)

    {

        // Actual time since the last tick, so late ticks are credited at their real length, up to
        // the clock's cap.
        var elapsed = _since.Elapsed.TotalSeconds;

        _since.Restart();

        // A position of -1 means unknown, so the clock credits nothing and drops its last
        // position.
        var pulse = (false, -1L);

        try

        {

            pulse = _sample();

        }

        catch (ObjectDisposedException)

        {

            // The player was disposed while still referenced; treat as not playing.

        }

        var owed = _clock.Sample(pulse.Item1, pulse.Item2, elapsed);

        if (owed is not { } seconds) return;

        var subject = _subject();

        // With no subject, the owed beat is dropped and the clock has already been reset.
        if (subject is not null) ReferralClient.Beat(subject, seconds);

    }

}
