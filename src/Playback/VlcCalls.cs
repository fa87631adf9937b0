using System.Diagnostics;

using System.Collections.Concurrent;



using LibVLCSharp.Shared;



using Renteno.Helpers;



namespace Renteno.Playback;



/// <summary>

/// Native VLC calls that can stall, and the bookkeeping for them.

///

/// <para>LibVLCSharp's <c>MediaPlayer.Stop</c> and <c>Dispose</c> call

/// synchronously into libvlc and can block for a long time while libvlc

/// tears down a live input. These calls therefore run off the UI thread,

/// and the ones that have not come back are counted.</para>

/// </summary>

internal static class VlcCalls

{

    /// <summary>How long a retirement may run before <see cref="Stuck"/> counts it.</summary>

    public static readonly TimeSpan StuckAfter = TimeSpan.FromSeconds(15);



    /// <summary>
    /// Holds the last call passed to Mark; it shows until the first Mark.
    /// </summary>
    private static string _last = "(none)";

    private static long _lastTicks;



    /// <summary>Records which native call the caller is about to enter, and when.

    /// <see cref="Describe"/> reports it.</summary>

    public static void Mark(string call)

    {

        // The name and the time are written separately, so Describe can briefly pair a new call
        // with the previous call's time.
        Volatile.Write(ref _last, call);

        Volatile.Write(ref _lastTicks, Stopwatch.GetTimestamp());

    }



    /// <summary>The last marked call and how long ago it was entered.</summary>

    public static string Describe()

    {

        var ticks = Volatile.Read(ref _lastTicks);

        // Zero means Mark has never run, so no age is shown.
        var age = ticks == 0 ? "" : $", {Stopwatch.GetElapsedTime(ticks).TotalSeconds:0.0} s ago";

        return Volatile.Read(ref _last) + age;

    }



    // Start times of the retirements that are still running, by id.

    private static readonly ConcurrentDictionary<long, long> RetireStarted = new();

    private static int _retiring;

    private static long _retireIds;



    /// <summary>How many retirement threads are still running.</summary>

    public static int Retiring => Volatile.Read(ref _retiring);



    /// <summary>

    /// Stops and disposes <paramref name="player"/> on a background thread,

    /// because <c>Stop</c> can block inside libvlc for a long time and would

    /// freeze the window if run on the UI thread. <paramref name="after"/> runs

    /// on that thread once the player is gone, whether or not disposal succeeded.

    /// </summary>

    public static void Retire(MediaPlayer player, string why, Action? after = null)

    {

        // Counted before the thread starts, so Retiring includes this player straight away.
        var pending = Interlocked.Increment(ref _retiring);

        var id = Interlocked.Increment(ref _retireIds);

        // Recorded before the thread starts, so Stuck can see a call that blocks at once.
        RetireStarted[id] = Stopwatch.GetTimestamp();

        new System.Threading.Thread(() =>

        {

            var swRetire = Stopwatch.StartNew();

            try

            {

                player.SetAudioTrack(-1);

                player.Stop();

                player.Dispose();

                FileLog.Append("player.log", $"retired player ({why}) in {swRetire.ElapsedMilliseconds} ms");

            }

            catch (Exception e)

            {

                FileLog.Append("player.log", $"retire ({why}) failed: {e.GetType().Name}");

            }

            finally

            {

                // Runs on failure too, so a retirement that threw is never reported as stuck.
                RetireStarted.TryRemove(id, out _);

                Interlocked.Decrement(ref _retiring);

                // An exception escaping this background thread would end the process.

                try { after?.Invoke(); }

                catch (Exception e) { FileLog.Append("player.log", $"retire ({why}) follow-up failed: {e.GetType().Name}"); }

            }

        })

        {

            // A background thread cannot keep the process alive if a native call never returns.
            IsBackground = true,

            Name = "vlc-retire",

        }.Start();

        // The count includes this retirement, so above one means earlier ones have not finished
        // yet.
        if (pending > 1)

            FileLog.Append("player.log", $"retiring player ({why}); {pending} retirements outstanding");

    }



    /// <summary>How many retirements that began more than <see cref="StuckAfter"/>

    /// ago have not finished.</summary>

    public static int Stuck => RetireStarted.Values.Count(t => Stopwatch.GetElapsedTime(t) > StuckAfter);

}
