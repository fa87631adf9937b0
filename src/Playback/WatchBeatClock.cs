namespace Renteno.Playback;



/// <summary>

/// Decides when the elapsed time accrued since the last beat has earned

/// another one, as a pure function of what it is given.

/// <para>Usage: call <see cref="Sample"/> on a steady tick; when it returns a

/// positive whole number of seconds, one beat is owed. Time only counts while

/// playing and while the position moves forward, and each sample is capped at

/// <see cref="MaxSampleSeconds"/> so one stall cannot be credited as a single

/// large beat.</para>

/// </summary>

public sealed class WatchBeatClock

{

    /// <summary>Beat length in seconds.</summary>

    public const int BeatSeconds = 60;

    /// <summary>Most elapsed wall time any single sample is credited with.

    /// Time beyond the cap is dropped, never deferred.</summary>

    public const double MaxSampleSeconds = 10.0;



    private double _accrued;

    /// <summary>
    /// -1 means no known position, so the first sample after a reset never counts.
    /// </summary>
    private long _lastPositionMs = -1;



    /// <summary>Seconds accrued since the last beat fired.</summary>

    public double Accrued => _accrued;



    /// <summary>Adds <paramref name="elapsedSeconds"/> when <paramref name="isPlaying"/> holds

    /// and the position is known and has moved forward since the previous sample,

    /// which must also have had a known position. Returns a positive whole number

    /// of seconds once a beat's worth has accrued (resetting the clock), otherwise null.</summary>

    public int? Sample(bool isPlaying, long positionMs, double elapsedSeconds)

    {

        // An unknown position (negative) on either side never counts as progress.

        var advanced = positionMs >= 0 && _lastPositionMs >= 0 && positionMs > _lastPositionMs;

        // Stored even when nothing is credited, so after a backward seek progress is measured from
        // the new position.
        _lastPositionMs = positionMs;



        // For example, a 25 s gap between samples is credited as only 10 s.
        if (isPlaying && advanced && elapsedSeconds > 0)

            _accrued += Math.Min(elapsedSeconds, MaxSampleSeconds);

        if (_accrued < BeatSeconds) return null;

        // The total can pass 60 by up to one capped sample: 69.6 s accrued returns 70.
        var seconds = (int)Math.Round(_accrued);

        // Any time beyond the beat is not carried over.
        _accrued = 0;

        return seconds;

    }



    /// <summary>Clears the accrued time and the last sampled position.</summary>

    public void Reset()

    {

        _accrued = 0;

        _lastPositionMs = -1;

    }

}
