namespace Renteno.Playback;

/// <summary>
/// The volume's pure rules: which mark the icon wears and where a step lands.
/// </summary>
public static class PlayerVolume
{
    /// <summary>The slider's range.</summary>
    public const double Max = 100;

    /// <summary>
    /// Muted or silent is Off; below half is Low; half and above is High.
    /// </summary>
    public static VolumeMark Mark(bool muted, double level) =>
        muted || level <= 0 ? VolumeMark.Off
        : level < Max / 2 ? VolumeMark.Low
        : VolumeMark.High;

    /// <summary>The level after a step, kept inside 0..100.</summary>
    public static double Stepped(double level, double delta) => Math.Clamp(level + delta, 0, Max);
}

/// <summary>
/// The mute state behind the volume slider. Muting drops the slider to 0 and keeps the level it
/// had, so unmuting brings that level back; a slider moved by the user mutes at 0 and unmutes
/// above it.
/// </summary>
public sealed class PlayerMuteLevel
{
    /// <summary>Where unmuting lands when no audible level was ever seen.</summary>
    private const double FallbackLevel = PlayerVolume.Max / 2;

    /// <summary>The last audible level, restored by an unmute.</summary>
    private double _restore;

    /// <summary>A slider that starts at 0 starts muted.</summary>
    public PlayerMuteLevel(double level)
    {
        Muted = level <= 0;
        _restore = level > 0 ? level : FallbackLevel;
    }

    public bool Muted { get; private set; }

    /// <summary>Flips the mute and returns the level the slider takes.</summary>
    public double Toggle(double sliderLevel)
    {
        if (!Muted)
        {
            if (sliderLevel > 0) _restore = sliderLevel;
            Muted = true;
            return 0;
        }
        Muted = false;
        return _restore;
    }

    /// <summary>A move of the slider by the user.</summary>
    public void Moved(double level)
    {
        Muted = level <= 0;
        if (level > 0) _restore = level;
    }
}

/// <summary>
/// Tells a second click of a double click from a new first click: it must come within the
/// double-click window and stay inside the drag distance of the first on both axes.
/// </summary>
public sealed class PictureClickCounter
{
    private readonly int _windowMs;
    private readonly double _maxDx, _maxDy;
    private bool _pending;
    private int _lastMs;
    private double _lastX, _lastY;

    public PictureClickCounter(int windowMs, double maxDx, double maxDy)
    {
        _windowMs = windowMs;
        _maxDx = maxDx;
        _maxDy = maxDy;
    }

    /// <summary>
    /// True when this click completes a double click; the pair is then used up, so a third click
    /// starts over. Otherwise this click becomes the first of a possible pair.
    /// </summary>
    public bool Register(int timestampMs, double x, double y)
    {
        // Event timestamps are a wrapping tick count, so the difference is taken unchecked.
        int elapsed = unchecked(timestampMs - _lastMs);
        bool second = _pending
            && elapsed >= 0 && elapsed <= _windowMs
            && Math.Abs(x - _lastX) <= _maxDx && Math.Abs(y - _lastY) <= _maxDy;
        _pending = !second;
        _lastMs = timestampMs;
        _lastX = x;
        _lastY = y;
        return second;
    }

    /// <summary>Forgets a pending first click.</summary>
    public void Reset() => _pending = false;
}

/// <summary>
/// When the process may restart itself: retired players are stuck in libvlc while nobody is
/// looking, and that has held for <see cref="CalmTicks"/> checks in a row.
/// </summary>
public static class QuietRestartRules
{
    /// <summary>Consecutive quiet checks (one a minute) before a restart.</summary>
    public const int CalmTicks = 5;

    /// <summary>
    /// Quiet means at least one stuck retired player, a hidden window, no player open and no
    /// proxy work to cut off.
    /// </summary>
    public static bool Quiet(int stuck, bool windowVisible, bool playerOpen, bool proxyWork) =>
        stuck > 0 && !windowVisible && !playerOpen && !proxyWork;

    /// <summary>Counts quiet checks in a row; any check that is not quiet starts over.</summary>
    public static int NextCalm(int calm, bool quiet) => quiet ? calm + 1 : 0;

    public static bool Restart(int calm) => calm >= CalmTicks;
}

/// <summary>
/// The push of the picture aside for a side panel: an eased 0..1 fraction over
/// <see cref="DurationMs"/>, and the pixels it takes off the picture's right edge.
/// </summary>
public static class VideoPushRules
{
    public const double DurationMs = 300;

    /// <summary>The fraction between <paramref name="from"/> and <paramref name="to"/>,
    /// eased out (fast start, soft landing).</summary>
    public static double At(double from, double to, double elapsedMs)
    {
        double t = Math.Clamp(elapsedMs / DurationMs, 0, 1);
        double eased = 1 - Math.Pow(1 - t, 3);
        return from + (to - from) * eased;
    }

    /// <summary>The panel's open part in device pixels, rounded.</summary>
    public static int InsetPx(double fraction, double panelWidthDip, double dpiScale) =>
        (int)Math.Round(fraction * panelWidthDip * dpiScale);
}
