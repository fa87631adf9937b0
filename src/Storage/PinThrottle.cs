using System.Globalization;
using System.IO;

namespace Renteno.Storage;

/// <summary>
/// How many wrong tries at the PIN cost, and what is owed for them.
///
/// <para>
/// The count and the owed time are kept on disk, so a restart does not start the count over.
/// </para>
/// </summary>
public sealed class PinThrottle
{
    /// <summary>Tries answered at once, before anyone is held.</summary>
    public const int FreeAttempts = 5;

    /// <summary>What the first held try owes.</summary>
    public static readonly TimeSpan FirstWait = TimeSpan.FromSeconds(30);

    /// <summary>The longest anyone is ever held for.</summary>
    public static readonly TimeSpan MaxWait = TimeSpan.FromMinutes(5);

    /// <summary>
    /// The wait a try owes, given how many came before it — doubling from
    /// <see cref="FirstWait"/> up to <see cref="MaxWait"/>, without reaching the clock.
    /// </summary>
    public static TimeSpan WaitAfter(int failures)
    {
        // Tries up to the fifth cost nothing, so failures 0 through 4 return zero.
        if (failures < FreeAttempts) return TimeSpan.Zero;

        // The exponent is capped at 8 so the shift stays small for any huge count; 30 s × 256 is
        // already far past the cap.
        var exponent = Math.Min(failures - FreeAttempts, 8);
        // Failures 5, 6, 7, 8 give 30 s, 60 s, 120 s, 240 s; the ninth would be 480 s and is
        // clamped to 300 s.
        var wait = FirstWait * (1 << exponent);

        return wait < MaxWait ? wait : MaxWait;
    }

    /// <summary>Whole seconds left at <paramref name="now"/> — 0 once nothing is owed.</summary>
    public static int Remaining(DateTime? until, DateTime now)
    {
        if (until is not { } owed) return 0;

        var left = owed - now;
        if (left <= TimeSpan.Zero) return 0;
        // A stored deadline further ahead than the maximum wait, for example after the clock moved
        // back, is cut to five minutes.
        if (left > MaxWait) left = MaxWait;

        // Rounds up, so 0.2 s still left shows as 1 and never as 0 while something is owed.
        return (int)Math.Ceiling(left.TotalSeconds);
    }

    private readonly object _gate = new();
    private readonly string _path;
    private bool _loaded;
    private int _failures;
    private DateTime? _until;

    /// <summary>Backed by a one-line file: the count, a space, the owed time in ticks.</summary>
    public PinThrottle(string path) => _path = path;

    /// <summary>Wrong tries on this device since the last right one.</summary>
    public int Failures
    {
        get { lock (_gate) { Load(); return _failures; } }
    }

    /// <summary>How long is still owed at <paramref name="nowUtc"/>, in whole seconds.</summary>
    public int RemainingSeconds(DateTime nowUtc)
    {
        lock (_gate) { Load(); return Remaining(_until, nowUtc); }
    }

    /// <summary>Records a wrong try and says how long it owes — zero while still inside the free tries.</summary>
    public TimeSpan NoteWrong(DateTime nowUtc)
    {
        lock (_gate)
        {
            Load();

            // The count goes up before the wait is computed, so the fifth wrong try itself is the
            // first one held for 30 s.
            _failures++;
            var wait = WaitAfter(_failures);
            // Inside the free tries any old deadline is dropped rather than kept.
            _until = wait > TimeSpan.Zero ? nowUtc.Add(wait) : null;

            Save();
            return wait;
        }
    }

    /// <summary>A right code: the count and anything owed both start clean.</summary>
    public void Clear()
    {
        lock (_gate)
        {
            // Marked loaded so a later Load cannot bring back the count from a file this call is
            // about to delete.
            _loaded = true;

            // Nothing to do when already clean and no file exists; this avoids a pointless delete
            // on every right code.
            if (_failures == 0 && _until == null && (_path == null || !File.Exists(_path))) return;

            _failures = 0;
            _until = null;

            if (_path == null) return;
            try { File.Delete(_path); }
            catch (Exception) { }
        }
    }

    /// <summary>
    /// Reads once, the first time the count is asked for.
    /// A missing or unreadable file starts from zero.
    /// </summary>
    private void Load()
    {
        if (_loaded) return;
        _loaded = true;

        if (_path == null) return;

        try
        {
            if (!File.Exists(_path)) return;

            // Expects exactly "count ticks"; anything else leaves the count at zero.
            var text = File.ReadAllText(_path).Trim().Split(' ');
            if (text.Length != 2) return;

            // NumberStyles.None rejects signs and spaces, so a negative count cannot be read back.
            if (int.TryParse(text[0], NumberStyles.None, CultureInfo.InvariantCulture, out var failures))
                _failures = failures;

            // Zero ticks is what Save writes for "nothing owed", so only positive values become a
            // deadline.
            if (long.TryParse(text[1], NumberStyles.None, CultureInfo.InvariantCulture, out var ticks)
                && ticks > 0 && ticks <= DateTime.MaxValue.Ticks)
                _until = new DateTime(ticks, DateTimeKind.Utc);
        }
        catch (Exception) { /* start from zero */ }
    }

    private void Save()
    {
        if (_path == null) return;

        try
        {
            // The directory may not exist on first run; a write failure leaves the in-memory count
            // in force for this session.
            Directory.CreateDirectory(Path.GetDirectoryName(_path)!);
            File.WriteAllText(_path,
                _failures.ToString(CultureInfo.InvariantCulture) + " "
                + (_until?.Ticks ?? 0).ToString(CultureInfo.InvariantCulture));
        }
        catch (Exception) { }
    }
}
