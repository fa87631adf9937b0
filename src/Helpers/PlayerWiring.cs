/*
 * Gathers what the player windows share: wheel and key input is filtered by panel visibility and
 * turned into calls on fullscreen, mute, volume, layer and close callbacks that each window
 * supplies. Volume flows from the slider through PlayerMuteLevel to the LibVLC player, the audio
 * session and the icon. Attached properties and two small panels lay out poster artwork. Three
 * process-wide helpers run beside the UI: one logs startup phases, one logs stalls of the UI
 * dispatcher, and one relaunches the app in the background once QuietRestartRules decides it has
 * stayed quiet long enough.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using MediaPlayer = LibVLCSharp.Shared.MediaPlayer;
using Renteno.Config;
using Renteno.Iptv;
using Renteno.Playback;

namespace Renteno.Helpers;

// Shared parts of the player windows: input routing, key hooks, fullscreen and
// volume UI, poster layout helpers, and the process watchdogs.

public static class PlayerInput
{
    // True when the source sits inside one of the panels; the answer is whether that panel is visible.
    public static bool FromOpenPanel(object source, IReadOnlyCollection<UIElement> panels)
    {
        // Walks from the event source up to the root, taking the visual parent for visuals and the
        // logical parent otherwise, so content elements that are not visuals still reach the
        // element that hosts them.
        for (DependencyObject? node = source as DependencyObject;
             node != null;
             node = node is Visual or System.Windows.Media.Media3D.Visual3D
                 ? VisualTreeHelper.GetParent(node)
                 : LogicalTreeHelper.GetParent(node))
        {
            foreach (UIElement panel in panels)
            {
                // The first panel met on the way up decides, so a source inside a collapsed or
                // hidden panel gives false, the same as a source outside every panel.
                if (node == panel) return panel.Visibility == Visibility.Visible;
            }
        }
        return false;
    }

    /// <summary>
    /// The event is marked handled in every case; volume changes only when the wheel was not over a
    /// visible panel, and the return value says whether it changed.
    /// </summary>
    public static bool WheelToVolume(MouseWheelEventArgs e, IReadOnlyCollection<UIElement> panels, Action<double> stepVolume)
    {
        e.Handled = true;
        if (FromOpenPanel(e.OriginalSource, panels)) return false;
        // One standard wheel notch of 120 gives a step of 5, so a delta of -240 steps the volume
        // down by 10.
        stepVolume(e.Delta / 120d * 5d);
        return true;
    }
}

/// <summary>
/// Maps a key to one of the window's callbacks; every callback is required at construction, so
/// Handle never meets a null delegate.
/// </summary>
public sealed class PlayerKeyRouter
{
    public required Action ToggleFullscreen { get; init; }
    public required Func<bool> IsFullscreen { get; init; }
    public required Action ToggleMute { get; init; }
    public required Action<double> StepVolume { get; init; }
    public required Func<bool> PeelLayer { get; init; }
    public required Action Close { get; init; }

    public bool Handle(Key key)
    {
        switch (key)
        {
            case Key.F: ToggleFullscreen(); return true;
            case Key.M: ToggleMute(); return true;
            case Key.Up: StepVolume(5); return true;
            case Key.Down: StepVolume(-5); return true;
            // The Escape cases are tried in order: peel a layer, then leave fullscreen, and only
            // then close. PeelLayer runs on every Escape, so it must do nothing and return false
            // when there is nothing to peel; in fullscreen with nothing to peel, Escape leaves
            // fullscreen instead of closing.
            case Key.Escape when PeelLayer(): return true;
            case Key.Escape when IsFullscreen(): ToggleFullscreen(); return true;
            case Key.Escape: Close(); return true;
            // Keys that are not mapped return false so the caller can leave the event unhandled.
            default: return false;
        }
    }
}

/// <summary>
/// Subscribes one handler pair to the preview key events of the main window and, separately, of an
/// overlay window, so keys pressed while either has focus reach the same handlers.
/// </summary>
public sealed class PlayerKeyHooks
{
    private readonly KeyEventHandler _down;
    private readonly KeyEventHandler? _up;
    private Window? _window, _overlay;

    public PlayerKeyHooks(KeyEventHandler down, KeyEventHandler? up = null) { _down = down; _up = up; }

    public void AttachWindow(Window window)
    {
        // Unhooking the previous window first means attaching the same window twice does not
        // subscribe the handlers twice.
        Unhook(_window);
        _window = window;
        Hook(window);
    }

    public void AttachOverlay(FrameworkElement overlayRoot)
    {
        Window? overlay = Window.GetWindow(overlayRoot);
        // Nothing happens when the overlay is not yet inside a window, when it shares the main
        // window that is already hooked, or when it is the overlay already hooked.
        if (overlay == null || overlay == _window || overlay == _overlay) return;
        Unhook(_overlay);
        _overlay = overlay;
        Hook(overlay);
    }

    public void Detach() { Unhook(_window); Unhook(_overlay); _overlay = null; }

    /// <summary>
    /// Hook and Unhook add and remove the same delegate instances, so each removal undoes exactly
    /// one earlier addition.
    /// </summary>
    private void Hook(Window? w)
    {
        if (w == null) return;
        w.PreviewKeyDown += _down;
        if (_up != null) w.PreviewKeyUp += _up;
    }

    private void Unhook(Window? w)
    {
        if (w == null) return;
        w.PreviewKeyDown -= _down;
        if (_up != null) w.PreviewKeyUp -= _up;
    }
}

public static class PlayerFullscreenUi
{
    public static void Show(AuraIcon icon, Button button, bool fullscreen)
    {
        icon.Data = fullscreen
            ? "M9 4v2.5A2.5 2.5 0 0 1 6.5 9H4M15 4v2.5A2.5 2.5 0 0 0 17.5 9H20M9 20v-2.5A2.5 2.5 0 0 0 6.5 15H4M15 20v-2.5a2.5 2.5 0 0 1 2.5-2.5H20"
            : "M4 9V6.5A2.5 2.5 0 0 1 6.5 4H9M15 4h2.5A2.5 2.5 0 0 1 20 6.5V9M20 15v2.5a2.5 2.5 0 0 1-2.5 2.5H15M9 20H6.5A2.5 2.5 0 0 1 4 17.5V15";
        AutomationProperties.SetName(button, fullscreen
            ? AuraStrings.Ui.ExitFullscreen
            : AuraStrings.Ui.EnterFullscreen);
    }

    /// <summary>
    /// Returns the new state without storing it; the caller must keep it and pass it back on the
    /// next toggle.
    /// </summary>
    public static bool Toggle(bool fullscreen, AuraIcon icon, Button button)
    {
        bool next = !fullscreen;
        Nav.SetImmersive(next);
        Show(icon, button, next);
        return next;
    }
}

public static class PlayerVolumeUi
{
    // Three marks for three states; the slider itself owns everything continuous.
    public static string Path(VolumeMark mark) => mark switch
    {
        VolumeMark.Off => "M4.5 9.5h2.8l4.3-3.6a.6.6 0 0 1 1 .46v11.3a.6.6 0 0 1-1 .46L7.3 14.5H4.5a1 1 0 0 1-1-1v-3a1 1 0 0 1 1-1zM16.5 9.5l5 5M21.5 9.5l-5 5",
        VolumeMark.Low => "M4.5 9.5h2.8l4.3-3.6a.6.6 0 0 1 1 .46v11.3a.6.6 0 0 1-1 .46L7.3 14.5H4.5a1 1 0 0 1-1-1v-3a1 1 0 0 1 1-1zM16 9.2a4 4 0 0 1 0 5.6",
        _ => "M4.5 9.5h2.8l4.3-3.6a.6.6 0 0 1 1 .46v11.3a.6.6 0 0 1-1 .46L7.3 14.5H4.5a1 1 0 0 1-1-1v-3a1 1 0 0 1 1-1zM16 9.2a4 4 0 0 1 0 5.6M18.8 6.5a8 8 0 0 1 0 11",
    };

    // Without a mute button only the icon carries the mark.
    public static void Show(AuraIcon icon, Button? muteButton, bool muted, double level)
    {
        // PlayerVolume.Mark reduces the mute flag and the level to one of the three marks that
        // Path draws.
        icon.Data = Path(PlayerVolume.Mark(muted, level));
        if (muteButton == null) return;
        AutomationProperties.SetName(muteButton, muted ? AuraStrings.Ui.Unmute : AuraStrings.Ui.Mute);
        AutomationProperties.SetItemStatus(muteButton, muted ? "muted" : "unmuted");
    }
}

/// <summary>
/// The slider holds the level and PlayerMuteLevel holds the mute state. LevelChanged is meant to
/// receive the slider's value changes, and Tell pushes the result to the engine, the audio session
/// and the icon.
/// </summary>
public sealed class PlayerVolumeControl
{
    private readonly Slider _slider;
    private readonly AuraIcon _icon;
    private readonly Button? _muteButton;
    private readonly Func<MediaPlayer?> _player;
    private readonly PlayerMuteLevel _state;
    private bool _settingSlider;

    public PlayerVolumeControl(Slider slider, AuraIcon icon, Button? muteButton, Func<MediaPlayer?> player)
    {
        _slider = slider;
        _icon = icon;
        _muteButton = muteButton;
        _player = player;
        // The mute state is seeded from the slider value at construction.
        _state = new PlayerMuteLevel(_slider.Value);
    }

    public bool Muted => _state.Muted;

    public void ToggleMute()
    {
        // Toggle returns the level the slider should show after the mute state flips.
        double level = _state.Toggle(_slider.Value);
        _settingSlider = true;           // programmatic set fires ValueChanged; don't re-enter
        try { _slider.Value = level; }
        finally { _settingSlider = false; }
        Tell();
    }

    public void LevelChanged(double level)
    {
        if (_settingSlider) return;      // programmatic set; ToggleMute does the real Tell
        _state.Moved(level);
        Tell();
    }

    /// <summary>
    /// Step only moves the slider; the engine and the icon are updated when that change reaches
    /// LevelChanged through the slider's change handler.
    /// </summary>
    public void Step(double delta) => _slider.Value = PlayerVolume.Stepped(_slider.Value, delta);

    // Push level and mute to the engine and the audio session, then paint.
    public void Tell()
    {
        MediaPlayer? mp = _player();
        // Before a player exists only the audio session and the icon are updated. The cast
        // truncates, so a slider at 37.8 gives the engine 37.
        if (mp != null) { mp.Volume = (int)_slider.Value; mp.Mute = Muted; }
        AudioSession.SetMuted(Muted);
        Paint();
    }

    public void Paint() => PlayerVolumeUi.Show(_icon, _muteButton, Muted, _slider.Value);
}

// Attached inputs on an ImageBrush: a logo that fills its box is cropped to fill,
// otherwise it is shown whole with the inset as margin.
public static class PosterLogo
{
    /// <summary>
    /// Update only manages brushes with a local Fit value, so the BoxRatio and Inset inputs change
    /// nothing until Fit is set on the brush itself; a Fit value coming from a style does not
    /// count.
    /// </summary>
    public static readonly DependencyProperty FitProperty = DependencyProperty.RegisterAttached(
        "Fit", typeof(bool), typeof(PosterLogo), new PropertyMetadata(false, OnInputChanged));

    public static readonly DependencyProperty BoxRatioProperty = DependencyProperty.RegisterAttached(
        "BoxRatio", typeof(double), typeof(PosterLogo), new PropertyMetadata(1.5, OnInputChanged));

    public static readonly DependencyProperty InsetProperty = DependencyProperty.RegisterAttached(
        "Inset", typeof(Thickness), typeof(PosterLogo), new PropertyMetadata(default(Thickness), OnInputChanged));

    /// <summary>
    /// Margin is an output with no change callback: Update writes it and layout bindings read it.
    /// </summary>
    public static readonly DependencyProperty MarginProperty = DependencyProperty.RegisterAttached(
        "Margin", typeof(Thickness), typeof(PosterLogo), new PropertyMetadata(default(Thickness)));

    public static void SetFit(DependencyObject d, bool value) => d.SetValue(FitProperty, value);
    public static bool GetFit(DependencyObject d) => (bool)d.GetValue(FitProperty);

    public static void SetBoxRatio(DependencyObject d, double value) => d.SetValue(BoxRatioProperty, value);
    public static double GetBoxRatio(DependencyObject d) => (double)d.GetValue(BoxRatioProperty);

    public static void SetInset(DependencyObject d, Thickness value) => d.SetValue(InsetProperty, value);
    public static Thickness GetInset(DependencyObject d) => (Thickness)d.GetValue(InsetProperty);

    public static void SetMargin(DependencyObject d, Thickness value) => d.SetValue(MarginProperty, value);
    public static Thickness GetMargin(DependencyObject d) => (Thickness)d.GetValue(MarginProperty);

    private static void OnInputChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is ImageBrush brush) Update(brush);
    }

    public static void Update(ImageBrush brush)
    {
        if (brush.ReadLocalValue(FitProperty) == DependencyProperty.UnsetValue) return;
        ImageSource? image = brush.ImageSource;
        // A brush with Fit false is always cropped to fill with a zero margin. With Fit true it
        // fills only when IptvLiveLayout.ArtworkFills accepts the image at the box ratio; with no
        // image it is shown whole with the inset as margin.
        bool fills = !GetFit(brush)
            || image != null && IptvLiveLayout.ArtworkFills(image.Width, image.Height, GetBoxRatio(brush));
        // A new ImageSource is not one of the inputs, so a caller that swaps the image has to call
        // Update again.
        brush.Stretch = fills ? Stretch.UniformToFill : Stretch.Uniform;
        SetMargin(brush, fills ? default : GetInset(brush));
    }
}

// Stacks visible children top to bottom with Gap between them, honouring each
// child's horizontal alignment.
public sealed class PosterMarkStack : Panel
{
    public static readonly DependencyProperty GapProperty = DependencyProperty.Register(
        "Gap", typeof(double), typeof(PosterMarkStack),
        new FrameworkPropertyMetadata(4d, FrameworkPropertyMetadataOptions.AffectsMeasure));

    public double Gap
    {
        get => (double)GetValue(GapProperty);
        set => SetValue(GapProperty, value);
    }

    protected override Size MeasureOverride(Size available)
    {
        double width = 0, height = 0;
        bool any = false;
        foreach (UIElement child in InternalChildren)
        {
            // Every child is measured, collapsed ones too, at the available width and unbounded
            // height.
            child.Measure(new Size(available.Width, double.PositiveInfinity));
            if (child.Visibility == Visibility.Collapsed) continue;
            // The gap goes only between visible children: three visible children 20 high with a
            // gap of 4 measure 68 high.
            if (any) height += Gap;
            any = true;
            width = Math.Max(width, child.DesiredSize.Width);
            height += child.DesiredSize.Height;
        }
        return new Size(width, height);
    }

    protected override Size ArrangeOverride(Size final)
    {
        double y = 0;
        bool any = false;
        foreach (UIElement child in InternalChildren)
        {
            if (child.Visibility == Visibility.Collapsed) continue;
            if (any) y += Gap;
            any = true;
            Size size = child.DesiredSize;
            // Children that are not FrameworkElements are placed as if left aligned.
            HorizontalAlignment align = (child as FrameworkElement)?.HorizontalAlignment ?? HorizontalAlignment.Left;
            // A stretched child takes the full width; a centred child 40 wide in a width of 100
            // gets x = 30.
            double width = align == HorizontalAlignment.Stretch ? final.Width : size.Width;
            double x = align switch
            {
                HorizontalAlignment.Center => (final.Width - width) / 2,
                HorizontalAlignment.Right => final.Width - width,
                _ => 0,
            };
            child.Arrange(new Rect(x, y, width, size.Height));
            y += size.Height;
        }
        // The panel claims the whole final size, whatever height its children used.
        return final;
    }
}

// First child at the top left, second at the top right; when both don't fit side by
// side the second drops below the first.
public sealed class PosterTopBand : Panel
{
    public static readonly DependencyProperty GapProperty = DependencyProperty.Register(
        "Gap", typeof(double), typeof(PosterTopBand),
        new FrameworkPropertyMetadata(4d, FrameworkPropertyMetadataOptions.AffectsMeasure));

    /// <summary>
    /// Measure sets this flag and Arrange reads it, so Arrange lays the children out the way the
    /// last measure decided.
    /// </summary>
    private bool _stacked;

    public double Gap
    {
        get => (double)GetValue(GapProperty);
        set => SetValue(GapProperty, value);
    }

    /// <summary>
    /// Children after the second are never measured or arranged.
    /// </summary>
    private (UIElement? First, UIElement? Second) Pair() =>
        (InternalChildren.Count > 0 ? InternalChildren[0] : null,
         InternalChildren.Count > 1 ? InternalChildren[1] : null);

    protected override Size MeasureOverride(Size available)
    {
        var (first, second) = Pair();
        var unbounded = new Size(double.PositiveInfinity, double.PositiveInfinity);
        first?.Measure(unbounded);
        second?.Measure(unbounded);
        Size a = first?.DesiredSize ?? default;
        Size b = second?.DesiredSize ?? default;
        // A child with zero width counts as absent, so there is no gap and no stacking.
        bool both = a.Width > 0 && b.Width > 0;
        // With a first child 60 wide, a second 50 wide, a gap of 4 and 110 available, 114 exceeds
        // 110, so the pair stacks and the panel measures 60 wide and both heights plus 4 high.
        _stacked = both && a.Width + Gap + b.Width > available.Width;
        return _stacked
            ? new Size(Math.Max(a.Width, b.Width), a.Height + Gap + b.Height)
            : new Size(a.Width + (both ? Gap : 0) + b.Width, Math.Max(a.Height, b.Height));
    }

    protected override Size ArrangeOverride(Size final)
    {
        var (first, second) = Pair();
        Size a = first?.DesiredSize ?? default;
        Size b = second?.DesiredSize ?? default;
        first?.Arrange(new Rect(0, 0, a.Width, a.Height));
        // The second child stays right aligned, clamped at 0 so it never starts left of the panel,
        // and sits below the first when stacked.
        second?.Arrange(new Rect(Math.Max(0, final.Width - b.Width), _stacked ? a.Height + Gap : 0, b.Width, b.Height));
        return final;
    }
}

// Once the rules agree the process has been quiet long enough with stuck retired
// players, relaunch in the background and end this one.
internal static class QuietRestart
{
    /// <summary>
    /// A single timer for the process that ticks once a minute on the dispatcher thread.
    /// </summary>
    private static readonly DispatcherTimer Timer = new() { Interval = TimeSpan.FromMinutes(1) };
    private static int _calm;
    /// <summary>
    /// Any value above zero counts as an open player view and keeps the process from being quiet.
    /// </summary>
    public static int PlayerViewsOpen;

    public static void Start(Func<bool> windowVisible, Action releaseInstance)
    {
        // Each tick feeds the current conditions to QuietRestartRules.Quiet, advances the calm
        // count with NextCalm, and relaunches only once Restart accepts that count.
        Timer.Tick += (_, _) =>
        {
            int stuck = VlcCalls.Stuck;
            bool quiet = QuietRestartRules.Quiet(
                stuck, windowVisible(), PlayerViewsOpen > 0,
                Renteno.Network.FleetService.Shared.ProxyWork);
            _calm = QuietRestartRules.NextCalm(_calm, quiet);
            if (!QuietRestartRules.Restart(_calm)) return;
            // The timer stops before the relaunch so a slow shutdown cannot start a second
            // successor.
            Timer.Stop();
            Go(stuck, releaseInstance);
        };
        Timer.Start();
    }

    private static void Go(int stuck, Action releaseInstance)
    {
        FileLog.Append("player.log",
            $"quiet restart: {stuck} stuck retired player(s), window hidden, no player, no proxy work");
        try
        {
            releaseInstance();           // release the single instance before the successor starts
            string? me = Environment.ProcessPath;
            // When the process path is unknown no successor starts, yet this process still shuts
            // down below.
            if (me != null) System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(me, "--background") { UseShellExecute = false });
        }
        catch (Exception ex)
        {
            // After a failed relaunch the process keeps running, and since the timer has stopped
            // it makes no further attempt.
            FileLog.Append("player.log", $"quiet restart: relaunch failed ({ex.GetType().Name}) — staying up");
            return;
        }
        // Kills the process if Shutdown has not ended it after 10 seconds; the thread is a
        // background thread, so on its own it never keeps the process alive.
        new System.Threading.Thread(() => { Thread.Sleep(10000); System.Diagnostics.Process.GetCurrentProcess().Kill(); }) { IsBackground = true }.Start();
        Application.Current.Shutdown();
    }
}

internal static class StartupTrace
{
    /// <summary>
    /// Only the first Mark of each phase is logged; the concurrent dictionary lets Mark be called
    /// from any thread.
    /// </summary>
    private static readonly System.Collections.Concurrent.ConcurrentDictionary<string, byte> Seen = new(StringComparer.Ordinal);
    private static DateTime? _processStart;

    public static void Mark(string phase, string? detail = null)
    {
        if (!Seen.TryAdd(phase, 0)) return;
        // The time is measured from process start, so a phase marked 1.5 s in is logged as 1500
        // ms.
        double ms = (DateTime.Now - ProcessStart()).TotalMilliseconds;
        FileLog.Append("startup.log", detail == null ? $"{phase} {ms:F0} ms after process start" : $"{phase} {ms:F0} ms after process start ({detail})");
    }

    private static DateTime ProcessStart()
    {
        // The start time is read once and cached. If it cannot be read, the first call's time is
        // used, so that first mark logs about 0 ms.
        if (_processStart is DateTime start) return start;
        try { using var process = System.Diagnostics.Process.GetCurrentProcess(); _processStart = process.StartTime; }
        catch (Exception) { _processStart = DateTime.Now; }
        return _processStart.Value;
    }
}

// Pulses the UI dispatcher from a background thread and logs when the pulse goes
// unanswered for longer than Limit, doubling the report threshold each time.
internal static class UiWatchdog
{
    private static readonly TimeSpan Limit = TimeSpan.FromSeconds(2);
    private static int _started;

    public static void Start(Dispatcher dispatcher)
    {
        // The exchange makes sure only the first call starts a watchdog thread.
        if (Interlocked.Exchange(ref _started, 1) == 1) return;
        new Thread(() => Run(dispatcher)) { IsBackground = true, Name = "ui-watchdog", Priority = ThreadPriority.AboveNormal }.Start();
    }

    private static void Run(Dispatcher dispatcher)
    {
        long answered = 0;
        while (!dispatcher.HasShutdownStarted)
        {
            long pulsed = Stopwatch.GetTimestamp();
            // Zero means the pulse is still unanswered, so it is reset before each new pulse is
            // posted.
            Interlocked.Exchange(ref answered, 0);
            dispatcher.BeginInvoke(DispatcherPriority.Normal,
                () => Interlocked.Exchange(ref answered, Stopwatch.GetTimestamp()));
            double reportAt = Limit.TotalSeconds;
            bool reported = false;
            // Polls every 250 ms until the dispatcher runs the pulse or starts shutting down.
            while (Interlocked.Read(ref answered) == 0 && !dispatcher.HasShutdownStarted)
            {
                Thread.Sleep(250);
                double held = Stopwatch.GetElapsedTime(pulsed).TotalSeconds;
                if (held < reportAt) continue;
                FileLog.Append("player.log",
                    $"UI blocked {held:0} s (last libvlc call: {VlcCalls.Describe()}; retiring players: {VlcCalls.Retiring})");
                reported = true;
                // Doubling the threshold logs a long stall at 2, 4, 8, 16 s and so on, not every
                // 250 ms.
                reportAt *= 2;
            }
            if (reported) FileLog.Append("player.log", $"UI unblocked after {Stopwatch.GetElapsedTime(pulsed).TotalSeconds:0.0} s");
            // Waits one second between an answered pulse and the next one.
            Thread.Sleep(1000);
        }
    }
}

/// <summary>
/// Animates a 0..1 fraction toward open or closed over 300 ms, frame by frame,
/// calling the layout callback on every frame.
/// </summary>
public sealed class VideoPushAnimator
{
    private readonly Action _layOut;
    private readonly Stopwatch _clock = new();
    /// <summary>
    /// Both ends start at 0, so Target(false) before any opening returns at once.
    /// </summary>
    private double _from, _to;
    public double Fraction { get; private set; }
    private bool _animating;

    public VideoPushAnimator(Action layOut) { _layOut = layOut; }

    public void Target(bool open)
    {
        double to = open ? 1d : 0d;
        // A repeated target is ignored; a reversal mid-way starts a fresh 300 ms run from the
        // current fraction.
        if (to == _to) return;
        _from = Fraction;
        _to = to;
        _clock.Restart();
        // When frames are already subscribed, the new endpoints and the restarted clock take
        // effect on the next frame.
        if (_animating) return;
        _animating = true;
        CompositionTarget.Rendering += OnFrame;
    }

    private void OnFrame(object? sender, EventArgs e)
    {
        double ms = _clock.Elapsed.TotalMilliseconds;
        bool finished = ms >= 300d;
        // VideoPushRules.At gives the in-between value; the last frame lands exactly on the
        // target.
        Fraction = finished ? _to : VideoPushRules.At(_from, _to, ms);
        _layOut();
        if (finished) Stop();
    }

    /// <summary>
    /// Stop leaves Fraction where it is and keeps the target, so a later Target with that same end
    /// returns early.
    /// </summary>
    public void Stop()
    {
        if (!_animating) return;
        _animating = false;
        CompositionTarget.Rendering -= OnFrame;
    }
}
