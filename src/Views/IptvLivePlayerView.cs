using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using LibVLCSharp.Shared;
using LibVLCSharp.WPF;
using Renteno.Config;
using Renteno.Helpers;
using Renteno.Iptv;
using Renteno.Network;
using Renteno.Playback;
using Renteno.Storage;
using MediaPlayer = LibVLCSharp.Shared.MediaPlayer;

namespace Renteno.Views;

/// <summary>
/// The live channel player: VLC plays on a surface of our own, with the
/// channel and category menus and the aspect panel beside it.
/// </summary>
public partial class IptvLivePlayerView : UserControl, IPlayerSurface, ILockSurface
{
    public bool HiddenByLock => MenuLock.IsLocked(NavDestination.Iptv);

    private static readonly TimeSpan VolumeHudLife  = TimeSpan.FromMilliseconds(900);
    private static readonly TimeSpan BarLife        = TimeSpan.FromSeconds(2);

    // How long the channel panel waits untouched before it leaves.
    private static readonly TimeSpan PanelIdle = TimeSpan.FromMilliseconds(2500);
    private static readonly TimeSpan SampleEvery    = TimeSpan.FromSeconds(2);

    private readonly IptvAccount _account;
    private readonly Action<IptvItem, string>? _onClose;

    // The live part of the account's catalogue, and where the channel sits in it.
    private IptvCatalogue? _catalogue;
    private IptvSection _live = IptvSection.Empty;
    private IptvItem _channel;
    private string? _categoryId;

    private LibVLC? _libVlc;
    private MediaPlayer? _player;
    private bool _disposed;
    private bool _opened;
    private int _openGen;   // which open is the one on screen
    private int _attempts;
    private bool _gaveUp;
    private bool _failed;
    // The window's source the colour hook went on; kept, as a detached view finds no source to take it off.
    private HwndSource? _staticHooked;
    private const int ZapSettleMs = 350;
    private const int ReloadAttempts = 3;
    private const int ReloadDelayMs  = 2500;

    private readonly DispatcherTimer _volumeTimer = new() { Interval = VolumeHudLife };
    private readonly DispatcherTimer _zapTimer    = new() { Interval = TimeSpan.FromMilliseconds(ZapSettleMs) };

    // Reads the stream's progress and quality, and notices when it has stopped.
    private DispatcherTimer _sampler = new() { Interval = SampleEvery };
    private long _lastBytes = -1;
    // Keeps the last picture up until the new stream has painted one, or
    // HeldMaxWaitMs has gone by.
    private DispatcherTimer _heldTimer = new() { Interval = TimeSpan.FromMilliseconds(80) };
    private const int HeldMaxWaitMs = 4000;
    private long _heldWaitSince;
    // A channel that has played for this long gets its reload count back.
    private long _playingSince;
    private const long HealthyAfterMs = 10000;
    // A stream with nothing flowing and no error is a freeze.
    private long _lastProgressAt;
    private const long StallMs = 15000;
    // Whether the channel panel is open.
    private bool _menuOpen;

    // Which column the keys are in when the channel panel is open: the
    // categories or the channels.
    private bool _catActive;
    private string? _browsing;
    private List<LiveMenuRow> _rows = new();
    private List<LiveMenuRow> _catRows = new();
    private int _listIndex;
    private int _catIndex;

    private readonly PictureClicks _clicks;

    private static readonly HwndSourceHook StaticColourHook = VideoWindow.CtlColorStaticHook;
    private readonly PlayerKeyHooks _keyHooks;
    private readonly PlayerKeyRouter _keys;
    private readonly PlayerVolumeControl _volume;
    private bool _fullscreen = true;

    // VLC's own window, and the surface of ours it plays into.
    private nint _videoHost;
    private nint _surface;

    private readonly ObservableCollection<PlayerOption> _aspectOptions = new();
    private int _aspectIndex;

    private readonly PlayerChromeTimer _bars;
    // Timeouts stay monotonic.
    private static long Now() => Environment.TickCount64;

    private readonly DispatcherTimer _panelIdle = new() { Interval = PanelIdle };
    // How far the chrome and the picture have moved over for the aspect panel.
    private readonly VideoPushAnimator _push;
    // The channel panel's slide in and out.
    private readonly VideoPushAnimator _menuSlide;

    // Reports the channel being watched.
    private readonly Renteno.Playback.WatchHeartbeat _watchBeat;

    public IptvLivePlayerView(IptvAccount account, IptvItem channel, string categoryId,
                              Action<IptvItem, string>? onClose)
    {
        InitializeComponent();

        PanelButtonState.Track(AspectButton, AspectPanel);
        PanelButtonState.Track(MenuButton, Menu);

        _account = account;
        _channel = channel;
        _categoryId = categoryId;
        _browsing = categoryId;
        _onClose = onClose;

        FailedTitle.Text = Localized.Ui.LoadFailed;
        FailedHint.Text = Localized.Ui.TryLater;

        _aspectIndex = PlayerMemory.StartAspect(applies: true);
        AspectTitle.Text = Localized.Ui.LabelAspect;
        AutomationProperties.SetName(MenuButton, Localized.Ui.IptvChannels);
        AutomationProperties.SetName(AspectButton, Localized.Ui.LabelAspect);
        AutomationProperties.SetName(BackButton, AuraStrings.Ui.Back);

        BuildAspectRows();

        _bars = new PlayerChromeTimer(BarLife, Overlay,
            () => TopBar.Visibility == Visibility.Visible,
            v => SetBar(v),
            v => TopBar.IsHitTestVisible = BarButtons.IsHitTestVisible = v,
            () => _menuOpen || AspectPanel.Visibility == Visibility.Visible
                ? ChromeExpiry.Stay : ChromeExpiry.Hide);

        _clicks = new PictureClicks(
            () => InfoBar.Visibility == Visibility.Visible,
            ShowBar, () => _bars.Hide(), ToggleFullscreen);

        _keyHooks = new PlayerKeyHooks(OnKeyDown);

        _keys = new PlayerKeyRouter
        {
            ToggleFullscreen = ToggleFullscreen,
            IsFullscreen = () => _fullscreen,
            ToggleMute = () => OnMute(this, new RoutedEventArgs()),
            StepVolume = ChangeVolume,
            PeelLayer = PeelLayer,
            Close = Close,
        };

        _volume = new PlayerVolumeControl(
            VolumeSlider, MuteIcon, MuteButton, () => _player);

        _push = new VideoPushAnimator(LayOutPush);
        _menuSlide = new VideoPushAnimator(LayOutMenuSlide);

        Video.SizeChanged += (_, _) => ApplyVideoInset();

        _zapTimer.Tick += (_, _) =>
        {
            _zapTimer.Stop();
            _ = OpenAsync();
        };
        _heldTimer.Tick += OnHeldTick;

        _volumeTimer.Tick += (_, _) =>
        {
            _volumeTimer.Stop();
            VolumeHud.Visibility = Visibility.Collapsed;
        };
        _panelIdle.Tick += (_, _) => OnPanelIdle();

        _volume.Paint();
        PlayerFullscreenUi.Show(FullscreenIcon, FullscreenButton, _fullscreen);

        _sampler.Tick += (_, _) => Sample();

        Loaded += OnLoaded;
        Unloaded += OnUnloaded;

        Overlay.Loaded += (_, _) =>
        {
            if (!_disposed && IsLoaded) _keyHooks.AttachOverlay(Overlay);
        };

        _watchBeat = new WatchHeartbeat(
            () => _player is { } p && !_disposed ? (p.IsPlaying, p.Time) : (false, -1),
            () => new Network.WatchSubject("iptv", _channel.Id, null, null, _channel.Name));
    }

    /// <summary>
    /// The list is read when the channel is opened, not at import.
    /// </summary>
    private async void OnLoaded(object sender, RoutedEventArgs e)
    {
        if (_disposed) return;

        if (_staticHooked is null &&
            PresentationSource.FromVisual(this) is HwndSource source)
        {
            source.AddHook(StaticColourHook);
            _staticHooked = source;
        }
        // Here rather than in the constructor: the window is not there yet.
        _keyHooks.AttachWindow(Window.GetWindow(this));
        _watchBeat.Start();
        _keyHooks.AttachOverlay(Overlay);
        Nav.SetImmersive(true);

        ShowInfo();
        ShowBar();

        // Loaded fires again after the control is re-shown. The hooks above are attached again
        // each time, but the player is built only once.
        if (_opened) return;          // after a standby the picture resumes itself
        _opened = true;

        SetBusy(true);
        try
        {
            _catalogue = IptvRepository.CachedFor(_account)
                       ?? await IptvRepository.LoadAsync(_account);
        }
        catch (IptvException) { _catalogue = null; }
        // The view may have been unloaded while the catalogue loaded; building after that would
        // use a torn-down view.
        if (_disposed) return;

        BuildSection();
        ShowInfo();

        _libVlc = await VlcEngine.ReadyAsync();
        if (_disposed) return;
        // Without a VLC engine nothing can play, so the failure notice replaces the spinner.
        if (_libVlc is null) { GiveUp(); return; }

        _player = new MediaPlayer(_libVlc)
        {
            EnableHardwareDecoding = true,
            Volume = (int)VolumeSlider.Value,
        };
        _player.Playing += OnVlcPlaying;
        _player.EncounteredError += OnVlcBroken;
        // A stream that ends is treated as broken: a live channel never ends.
        _player.EndReached += OnVlcBroken;
        Video.MediaPlayer = _player;
        VideoWindow.PaintBlack(_player.Hwnd);
        // MoveToOwnSurface returns early while VLC's window does not exist yet, so it is tried
        // again in OpenAsync before Play.
        MoveToOwnSurface();
        _sampler.Start();

        await OpenAsync();
    }

    /// <summary>
    /// Built once, when the catalogue first turns up.  Without one, the
    /// section holds just the channel that was opened.
    /// </summary>
    private void BuildSection()
    {
        if (_catalogue is null)
        {
            _live = new IptvSection(
                new[] { new IptvCategory(_categoryId!, "") },
                new[] { _channel with { CategoryId = _categoryId! } });
            return;
        }

        _live = IptvArrangeStore.Full(_catalogue, _account, IptvKind.Live);
        // A category missing from the arranged catalogue is replaced by the channel's own
        // category, so the lookups by _categoryId still find something.
        if (!_live.ByCategory.ContainsKey(_categoryId!))
            _categoryId = _channel.CategoryId;
    }

    private IReadOnlyList<IptvItem> Channels
    {
        get
        {
            var items = _live.ItemsOf(_categoryId!);
            // Falls back to the channel alone when the category does not list it, so zapping and
            // the menu always have the playing channel.
            return items.Any(c => c.Id == _channel.Id) ? items : new[] { _channel };
        }
    }

    private async Task OpenAsync()
    {
        var player = _player;
        if (player is null || _libVlc is null || _disposed) return;

        // Anything already in flight belongs to the last channel.
        int gen = ++_openGen;
        _failed = false;
        _gaveUp = false;
        FailedPanel.Visibility = Visibility.Collapsed;
        HoldFrame(player);
        SetBusy(true);
        QualityLine.Text = "";
        _lastBytes = -1;

        // The old stream's stop comes before the next start.
        await StopPlayer(player);
        // A zap or another open during the stop has already moved the generation on; playing now
        // would start a channel that is no longer wanted.
        if (gen != _openGen || _disposed) return;

        var ext = _catalogue?.LiveExt ?? "ts";
        var raw = IptvRepository.StreamUrl(_account, _channel, ext);
        if (raw is null) { GiveUp(); return; }

        // An "address|Header=Value" address carries headers after the bar.
        var (uri, headers) = IptvTarget.Split(raw);
        // Only an absolute address can be opened; anything else goes straight to the failure
        // notice rather than a retry.
        if (!Uri.TryCreate(uri, UriKind.Absolute, out var url))
        {
            GiveUp();
            return;
        }

        var media = new Media(_libVlc, url);
        try
        {
            // The header from the address wins; otherwise the repository's agent is sent. An empty
            // Referer is not passed to VLC.
            media.AddOption($":http-user-agent={headers.GetValueOrDefault("User-Agent") ?? IptvRepository.UserAgent}");
            if (headers.TryGetValue("Referer", out var referer) && referer.Length > 0)
                media.AddOption($":http-referrer={referer}");
            media.AddOption(":network-caching=1000");

            MoveToOwnSurface();   // before Play, so its window exists
            player.Play(media);
            _lastProgressAt = Now();
        }
        finally
        {
            // VLC has taken the media by the time Play returns; this just lets
            // go of ours.
            media?.Dispose();
        }
    }

    /// <summary>One stream's stop is what the next stream's play waits on.</summary>
    private Task _stopping = Task.CompletedTask;

    private Task StopPlayer(MediaPlayer player)
    {
        var previous = _stopping;
        // Each stop chains onto the one before it, so stops run in order on a worker thread and
        // never overlap. OpenAsync awaits the returned task, so a new Play never starts while an
        // older Stop is still tearing the stream down.
        return _stopping = Task.Run(async () => { await previous; player.Stop(); });
    }

    // ==================================================================
    // VLC's thread -> ours
    // ==================================================================
    private void OnVlcPlaying(object? sender, EventArgs e) =>
        Dispatcher.BeginInvoke(new Action(Running));

    private void OnVlcBroken(object? sender, EventArgs e) =>
        Dispatcher.BeginInvoke(new Action(Broken));

    private void Running()
    {
        if (_disposed) return;
        _failed = false;
        _playingSince = Now();
        SetBusy(false);
        ApplyAspect();
        _volume?.Tell();
        VideoWindow.SetKeepAwake(true);
        VideoWindow.PaintBlack(_player?.Hwnd ?? IntPtr.Zero);
    }

    /// <summary>
    /// A broken stream is reopened a few times, a little apart, before the
    /// player gives up on it.
    /// </summary>
    private async void Broken()
    {
        // _failed makes the error event and the EndReached event of one breakage count as a single
        // retry. _gaveUp stops retries once the failure notice is up, until OpenAsync clears both.
        if (_disposed || _failed || _gaveUp) return;
        _failed = true;

        int gen = _openGen;
        // With ReloadAttempts at 3, a channel is reopened three times; the fourth break shows the
        // failure notice. Zap and Activate reset the count, and so does Sample once playback has
        // run healthy.
        if (_attempts >= ReloadAttempts) { GiveUp(); return; }

        _attempts++;
        SetBusy(true);
        await Task.Delay(ReloadDelayMs);
        // A zap or menu pick during the 2500 ms delay has moved _openGen on, so this retry belongs
        // to the old channel and is dropped.
        if (_disposed || gen != _openGen) return;
        await OpenAsync();
    }

    /// <summary>
    /// Gives up visibly rather than going black.
    /// </summary>
    private void GiveUp()
    {
        _gaveUp = true;
        SetBusy(false);
        VideoWindow.SetKeepAwake(false);
        FailedPanel.Visibility = Visibility.Visible;
    }
    // ==================================================================

    private void Sample()
    {
        var player = _player;
        if (player is null || _disposed) return;
        // Each read of player.Media yields a handle that is disposed here, so a two-second sample
        // leaves nothing behind.
        using var media = player.Media;
        if (media is null) return;

        var now = Now();
        long bytes;
        // Statistics can throw while the media is being torn down; the sample is then skipped and
        // the stall clock is left alone.
        try { bytes = media.Statistics.ReadBytes; }
        catch (InvalidOperationException) { return; }

        if (bytes != _lastBytes)
        {
            _lastBytes = bytes;
            _lastProgressAt = now;
            // Only bytes still flowing after 10000 ms of playing restore the reload budget. A
            // stream that plays briefly and breaks again keeps its count, so it cannot retry
            // forever.
            if (player.State == VLCState.Playing && now - _playingSince > HealthyAfterMs)
                _attempts = 0;
        }
        QualityLine.Text = Describe(media);

        // A freeze is 15000 ms with no new bytes read while VLC reports Playing, Buffering or
        // Opening. It goes through Broken like an error, so it uses the same retry budget.
        if (!_gaveUp && !_failed
         && player.State is VLCState.Playing or VLCState.Buffering or VLCState.Opening
         && now - _lastProgressAt > StallMs) Broken();
    }

    /// <summary>
    /// The picture size and codec of the first video track.
    /// </summary>
    private static string Describe(Media media)
    {
        string? pixels = null, codec = null;
        try
        {
            foreach (var track in media.Tracks)
            {
                // The codec check makes only the first video track count; later video tracks are
                // skipped.
                if (track.TrackType != TrackType.Video || codec is not null) continue;
                pixels = IptvStreamInfo.Dimensions((int)track.Data.Video.Width, (int)track.Data.Video.Height);
                codec = IptvStreamInfo.VideoCodec(IptvStreamInfo.FourCc(track.Codec)) ?? "";
            }
        }
        catch (InvalidOperationException) { return ""; }

        return IptvStreamInfo.Line(pixels, codec);
    }

    private void Zap(bool forward)
    {
        var list = Channels;
        if (list.Count < 2) return;

        var at = list.ToList().FindIndex(c => c.Id == _channel.Id);
        var count = list.Count;
        // If the current channel is not in the list, as after a category change, the first channel
        // is taken. Otherwise the index wraps: in a list of 5, forward from index 4 goes to 0 and
        // back from 0 goes to 4.
        _channel = at switch
        {
            < 0 => list[0],
            _ when forward => list[(at + 1) % count],
            _ => list[(at + count - 1) % count],
        };

        ShowInfo();
        ShowBar();

        // Any reload still in flight belongs to the last channel.
        _openGen++;
        _attempts = 0;

        var player = _player;
        if (player is not null) HoldFrame(player);
        SetBusy(true);
        // The stop starts at once so the old channel's sound ends on the press, not after the
        // settle delay.
        if (_player is { } current) _ = StopPlayer(current);

        // A burst of presses opens only the channel it settles on.
        _zapTimer.Stop();
        _zapTimer.Start();
    }

    private void ShowInfo() => ChannelName.Text = _channel.Name;

    private void ChangeVolume(double delta)
    {
        if (_volume is null) return;
        _volume.Step(delta);
        double v = VolumeSlider.Value;

        PlayerVolumeUi.Show(VolumeIcon, null, _volume.Muted, v);
        VolumeFill.Width = VolumeTrack.Width * v / 100;
        VolumeHud.Visibility = Visibility.Visible;
        _volumeTimer.Stop();
        _volumeTimer.Start();
    }

    private void OnVolumeChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
        if (_volume is null) return;
        _volume.LevelChanged(e.NewValue);
        if (InfoBar.Visibility == Visibility.Visible) _bars.Restart();
    }

    private void OnMute(object sender, RoutedEventArgs e)
    {
        _volume?.ToggleMute();
        ShowBar();
    }

    // ==================================================================
    // Chrome
    // ==================================================================
    private void ShowBar() => _bars.Reveal();
    private void SetBar(bool on)
    {
        var v = on ? Visibility.Visible : Visibility.Collapsed;
        InfoBar.Visibility = v;
        TopBar.Visibility = v;
    }

    private void SetBusy(bool on)
    {
        // The spinner shows only when there is no held picture to look at, and never under the
        // failure notice.
        Busy.Visibility = on && !_gaveUp && HeldFrame.Source is null
            ? Visibility.Visible : Visibility.Collapsed;
        VideoCover.Visibility = on ? Visibility.Visible : Visibility.Collapsed;
        HeldFrame.Visibility = HeldFrame.Source is not null
            ? Visibility.Visible : Visibility.Collapsed;

        // Held only across a reload, and only while there is something to hold.
        if (on) _heldTimer.Stop();
        else if (HeldFrame.Source is not null)
        {
            _heldWaitSince = Now();
            _heldTimer.Start();
        }
    }

    private void OnHeldTick(object? sender, EventArgs e)
    {
        bool playing = false;
        var player = _player;
        if (player is not null && !_disposed)
        {
            try
            {
                using var media = player.Media;
                playing = media is not null && media.Statistics.DisplayedPictures > 0;
            }
            catch (InvalidOperationException) { playing = true; }
        }

        if (playing || _gaveUp || _disposed || Now() - _heldWaitSince >= HeldMaxWaitMs)
        {
            _heldTimer.Stop();
            HeldFrame.Source = null;
            HeldFrame.Visibility = Visibility.Collapsed;
        }
    }

    /// <summary>
    /// The frame to stand in while the player reloads: one snapshot of the
    /// picture playing now.
    /// </summary>
    private void HoldFrame(MediaPlayer player)
    {
        // A snapshot is taken only of a stream that is really playing. During a retry of a broken
        // stream, any earlier held picture stays as it is.
        if (_gaveUp || player.State != VLCState.Playing) return;

        var path = Path.Combine(Path.GetTempPath(), "renteno-live-held.png");
        try
        {
            if (!player.TakeSnapshot(0, path, 0, 0) || !File.Exists(path))
                return;

            var image = new BitmapImage();
            using (var snapshot = File.OpenRead(path))
            {
                image.BeginInit();
                // OnLoad reads the whole file before the stream closes, which lets the file be
                // deleted in finally.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = snapshot;
                image.EndInit();
            }
            // Frozen before it is shown.
            image.Freeze();

            HeldFrame.Source = image;
            // The held picture takes the same shape as the chosen aspect.
            HeldFrame.Stretch = _aspectIndex switch
            {
                1 => Stretch.UniformToFill,  // Cover
                2 => Stretch.Fill,           // Stretch
                _ => Stretch.Uniform,
            };
        }
        catch (Exception ex)
        {
            FileLog.Append("player.log", $"live held frame failed: {ex.GetType().Name}");
        }
        finally
        {
            // The file at this fixed temp path is removed every time, including after a failed
            // snapshot, so a stale picture is never read on the next hold.
            try { File.Delete(path); } catch (IOException) { }
        }
    }

    private void OpenMenu()
    {
        CloseAspect();
        _menuOpen = true;
        _catActive = false;
        _browsing = _categoryId;
        LayoutMenu();
        Menu.Visibility = Visibility.Visible;
        LayOutMenuSlide();
        _menuSlide.Target(true);
        FillCategories();
        FillList();
        ShowBar();
        ArmPanelIdle();
    }

    private void CloseMenu()
    {
        _menuOpen = false;
        _panelIdle.Stop();
        _menuSlide.Target(false);   // the collapse happens once it has slid off
        ShowBar();
    }

    /// <summary>Pointing at the panel, or using it, is what counts.</summary>
    private void ArmPanelIdle()
    {
        if (!_menuOpen) return;
        // Stop-then-Start is the restart: a fresh tick length from now.
        _panelIdle.Stop();
        _panelIdle.Start();
    }

    private void OnPanelIdle()
    {
        _panelIdle.Stop();
        if (!_menuOpen || _disposed) return;

        // While the pointer is over the panel, the idle timer only rearms, so the panel never
        // closes under the cursor.
        if (PointerOnMenu()) { _panelIdle.Start(); return; }

        CloseMenu();
    }

    /// <summary>Whether the cursor is over the channel panel, asked by
    /// coordinates, with IsMouseOver as the fallback.</summary>
    private bool PointerOnMenu()
    {
        if (Menu.Visibility != Visibility.Visible) return false;
        if (!VideoWindow.TryGetCursorPos(out var screen)
         || PresentationSource.FromVisual(Menu) is null)
            return Menu.IsMouseOver;

        try
        {
            var local = Menu.PointFromScreen(screen);
            return local.X >= 0 && local.Y >= 0
                && local.X < Menu.ActualWidth && local.Y < Menu.ActualHeight;
        }
        catch (InvalidOperationException)
        {
            return Menu.IsMouseOver;
        }
    }

    /// <summary>Which edge the panel occupies, and the order of its columns.</summary>
    private void LayoutMenu()
    {
        bool left = IptvStore.PanelLeft;
        Menu.HorizontalAlignment = left ? HorizontalAlignment.Left : HorizontalAlignment.Right;
        MenuCol0.Width = left ? AuraLayout.LiveCategoryColumn : AuraLayout.LiveListColumn;
        MenuCol1.Width = left ? AuraLayout.LiveListColumn : AuraLayout.LiveCategoryColumn;
        Grid.SetColumn(ListColumn, left ? 1 : 0);
        Grid.SetColumn(CategoryColumn, left ? 0 : 1);
    }

    /// <summary>Slides the whole panel on and off instead of popping it.</summary>
    private void LayOutMenuSlide()
    {
        double f = _menuSlide.Fraction;
        bool left = MenuOnLeft;
        // At fraction 0 the 616-wide panel sits fully off its own edge, negative on the left and
        // positive on the right; at 1 it is in place.
        MenuShift.X = (1 - f) * 616 * (left ? -1 : 1);   // the panel's width
        Menu.Opacity = f;
        // Collapse waits until the slide has finished and the menu is still meant to be closed, so
        // a quick reopen is not cut off.
        if (f <= 0 && !_menuOpen) Menu.Visibility = Visibility.Collapsed;
        ApplyChromeMargin();
    }

    private bool MenuOnLeft => Menu.HorizontalAlignment == HorizontalAlignment.Left;

    /// <summary>The chrome steps aside for whichever panel is open.</summary>
    private void ApplyChromeMargin()
    {
        var inset = _menuSlide.Fraction * 616;   // the channel panel's width
        var shift = _push.Fraction * 380;        // the aspect panel's width
        ChromeArea.Margin = MenuOnLeft
            ? new Thickness(inset, 0, shift, 0)
            : new Thickness(0, 0, Math.Max(inset, shift), 0);
    }

    private void FillCategories()
    {
        _catRows = _live.ShownCategories
            .Select(c => new LiveMenuRow
            {
                Id = c.Id, Label = c.Name,
                Playing = c.Id == _browsing, Watching = c.Id == _categoryId,
            }).ToList();
        CategoryList.ItemsSource = _catRows;

        _catIndex = Math.Max(0, _catRows.FindIndex(r => r.Id == _browsing));
        ShowHighlights();
        if (_catRows.Count > 0) CategoryList.ScrollIntoView(_catRows[_catIndex]);
    }

    private void FillList()
    {
        var items = _live.ItemsOf(_browsing!);

        // The playing channel's own category always lists at least that channel.
        if (items.Count == 0 && _browsing == _categoryId)
            items = Channels;

        (double w, double h) = IptvStore.LiveFormat switch
        {
            IptvLiveFormat.Landscape => (62, 35),
            IptvLiveFormat.Square => (43, 43),
            _ => (32, 48),
        };

        _rows = items.Select(ch => new LiveMenuRow
        {
            Id = ch.Id, Label = ch.Name,
            Icon = ViewModels.IptvCards.Image(ch.Icon),
            Channel = ch, Playing = ch.Id == _channel.Id,
            ThumbWidth = w, ThumbHeight = h,
        }).ToList();
        MenuList.ItemsSource = _rows;

        _listIndex = Math.Max(0, _rows.FindIndex(r => r.Id == _channel.Id));
        ShowHighlights();
        if (_rows.Count > 0) MenuList.ScrollIntoView(_rows[_listIndex]);
    }

    private void ShowHighlights()
    {
        MenuList.SelectedIndex = _catActive || _rows.Count == 0 ? -1 : _listIndex;
        CategoryList.SelectedIndex = _catActive && _catRows.Count > 0 ? _catIndex : -1;
    }

    private void MoveHighlight(int delta)
    {
        if (_catActive)
        {
            if (_catRows.Count == 0) return;
            _catIndex = Math.Clamp(_catIndex + delta, 0, _catRows.Count - 1);
            ShowHighlights();
            CategoryList.ScrollIntoView(_catRows[_catIndex]);
        }
        else
        {
            if (_rows.Count == 0) return;
            _listIndex = Math.Clamp(_listIndex + delta, 0, _rows.Count - 1);
            ShowHighlights();
            MenuList.ScrollIntoView(_rows[_listIndex]);
        }
    }

    /// <summary>
    /// Puts a category's channels in the column without changing
    /// what is playing.
    /// </summary>
    private void BrowseCategory(string id)
    {
        if (id == _browsing) return;
        _browsing = id;
        bool keepKeys = _catActive;
        FillCategories();
        FillList();
        // Refilling the lists resets column focus, so the column the keys were in is put back.
        _catActive = keepKeys;
        ShowHighlights();
    }

    private void Activate(LiveMenuRow row)
    {
        var ch = row.Channel;
        if (ch is null) return;

        // Picking a channel makes the browsed category the playing one, so closing reports that
        // category.
        _categoryId = _browsing;
        bool changed = ch.Id != _channel.Id;
        _channel = ch;

        foreach (var r in _rows) r.Playing = r.Id == ch.Id;
        foreach (var r in _catRows) r.Watching = r.Id == _categoryId;

        _listIndex = Math.Max(0, _rows.IndexOf(row));
        ShowHighlights();
        ArmPanelIdle();
        ShowInfo();
        if (changed)
        {
            // A pending zap is cancelled so it cannot replace the channel picked from the menu.
            _zapTimer.Stop();
            _attempts = 0;
            _ = OpenAsync();
        }
    }

    private void OnMenuClick(object sender, MouseButtonEventArgs e)
    {
        if (ItemsControl.ContainerFromElement(MenuList, e.OriginalSource as DependencyObject)
                is ListBoxItem { DataContext: LiveMenuRow row })
        {
            e.Handled = true;
            Activate(row);
        }
    }

    private void OnCategoryClick(object sender, MouseButtonEventArgs e)
    {
        if (ItemsControl.ContainerFromElement(CategoryList, e.OriginalSource as DependencyObject)
                is ListBoxItem { DataContext: LiveMenuRow row })
        {
            e.Handled = true;
            _catIndex = Math.Max(0, _catRows.IndexOf(row));
            BrowseCategory(row.Id);
        }
    }

    private void OnMenuButton(object sender, RoutedEventArgs e)
    {
        if (_menuOpen) CloseMenu(); else OpenMenu();
    }
    private void OnBack(object sender, RoutedEventArgs e) => Close();

    private void BuildAspectRows()
    {
        var labels = new[]
        {
            Localized.Ui.AspectFit, Localized.Ui.AspectFill, Localized.Ui.AspectStretch,
        };
        _aspectOptions.Clear();
        for (int i = 0; i < labels.Length; i++)
            _aspectOptions.Add(new PlayerOption
            {
                Kind = PlayerOptionKind.Aspect,
                Label = labels[i],
                Index = i,
                IsSelected = i == _aspectIndex,
            });
        AspectList.ItemsSource = _aspectOptions;
    }

    private void OnAspectRow(object sender, RoutedEventArgs e)
    {
        if ((sender as FrameworkElement)?.Tag is not PlayerOption option) return;
        _aspectIndex = option.Index;
        ApplyAspect();
        foreach (var o in _aspectOptions) o.IsSelected = o.Index == _aspectIndex;
        PlayerMemory.RecordAspect(applies: true, _aspectIndex);
    }

    private void OnCloseAspect(object sender, RoutedEventArgs e) => CloseAspect();

    private void ApplyAspect()
    {
        if (_player is null) return;
        // Never a zero geometry, even before the video has been laid out.
        string geometry =
            $"{(int)Math.Max(1, Video.ActualWidth)}:{(int)Math.Max(1, Video.ActualHeight)}";

        switch (_aspectIndex)
        {
            case 1: // Cover: the area is the geometry, the rest is cut
                // VLC applies crop and aspect together, so the other setting is always cleared
                // first.
                _player.AspectRatio = null;
                _player.CropGeometry = geometry;
                break;
            case 2: // Stretch
                _player.CropGeometry = null;
                _player.AspectRatio = geometry;
                break;
            default: // Fit
                _player.CropGeometry = null;
                _player.AspectRatio = null;
                break;
        }
    }

    private void OnAspectButton(object sender, RoutedEventArgs e)
    {
        if (AspectPanel.Visibility == Visibility.Visible) { CloseAspect(); return; }
        if (_menuOpen) CloseMenu();
        AspectPanel.Visibility = Visibility.Visible;
        _push.Target(true);
        ShowBar();
    }

    private void CloseAspect()
    {
        if (AspectPanel.Visibility != Visibility.Visible) return;
        AspectPanel.Visibility = Visibility.Collapsed;
        _push.Target(false);
        ShowBar();
    }

    /// <summary>Moves VLC onto a surface of our own, made inside its window;
    /// once made it stays.</summary>
    private void MoveToOwnSurface()
    {
        // Once a surface exists this returns, so VLC is moved only once; later calls just leave it
        // in place.
        if (_player is null || _surface != IntPtr.Zero) return;
        var vlc = _player.Hwnd;
        if (vlc == IntPtr.Zero) return;

        _videoHost = vlc;

        // The VideoView lets go of the player so that it no longer manages the window VLC now
        // draws into.
        if (Video.MediaPlayer is not null) Video.MediaPlayer = null;

        _surface = VideoWindow.NewSurface(_videoHost);
        _player.Hwnd = _surface;
        ApplyVideoInset();
    }

    /// <summary>
    /// Rides the same clock as the chrome's margin so the two move together.
    /// </summary>
    private void LayOutPush()
    {
        ApplyChromeMargin();
        ApplyVideoInset();
    }

    /// <summary>
    /// Sizes by hand: VLC's own child window is not a WPF element.
    /// </summary>
    private void ApplyVideoInset()
    {
        if (_surface == IntPtr.Zero || _videoHost == IntPtr.Zero) return;

        // The panel's width is in device-independent units, the surface in pixels.
        double dpi = VisualTreeHelper.GetDpi(Video).DpiScaleX;
        VideoWindow.FitToHost(_surface, _videoHost,
            VideoPushRules.InsetPx(_push.Fraction, 380, dpi));
    }

    // ------------------------------------------------------------------
    // Fullscreen
    // ------------------------------------------------------------------
    private void OnFullscreen(object sender, RoutedEventArgs e) => ToggleFullscreen();

    private void ToggleFullscreen()
    {
        _fullscreen = PlayerFullscreenUi.Toggle(_fullscreen, FullscreenIcon, FullscreenButton);
        ShowBar();
    }

    // ------------------------------------------------------------------
    // Input
    // ------------------------------------------------------------------
    private void OnOverlayMouseMove(object sender, MouseEventArgs e) { ShowBar(); ArmPanelIdle(); }

    private void OnOverlayMouseWheel(object sender, MouseWheelEventArgs e) =>
        PlayerInput.WheelToVolume(e, new UIElement[] { Menu, AspectPanel }, ChangeVolume);

    private void OnOverlayInput(object sender, MouseEventArgs e) => ArmPanelIdle();

    private void OnOverlayClick(object sender, MouseButtonEventArgs e)
    {
        if (e.Handled) return;       // a button already took this one

        if (_menuOpen)
        {   // Outside the list closes it.
            if (!Menu.IsMouseOver && !BarButtons.IsMouseOver) CloseMenu();
            _clicks.Reset();
            return;
        }
        if (AspectPanel.Visibility == Visibility.Visible)
        {
            if (!AspectPanel.IsMouseOver && !BarButtons.IsMouseOver) CloseAspect();
            _clicks.Reset();
            return;
        }

        bool offBar = !TopBar.IsMouseOver && !BarButtons.IsMouseOver && !_bars.Guarding;

        _clicks.Click(e.Timestamp, e.GetPosition(Overlay), offBar);
    }

    /// <summary>Whether the key points toward the panel's own edge, where
    /// the category column is.</summary>
    private bool IsTowardEdge(Key key) => IptvStore.PanelLeft
        ? key == Key.Left
        : key == Key.Right;

    /// <summary>The shared step, extended with what the live panel has to peel.</summary>
    private bool PeelLayer()
    {
        // Peeling goes from the category column, to the channel panel, to the aspect panel; false
        // means nothing was left to close.
        if (_menuOpen && _catActive) { _catActive = false; ShowHighlights(); }
        else if (_menuOpen) CloseMenu();
        else if (AspectPanel.Visibility == Visibility.Visible) CloseAspect();
        else return false;
        return true;
    }

    private void OnKeyDown(object sender, KeyEventArgs e)
    {
        if (_disposed) return;
        ArmPanelIdle();

        switch (e.Key)
        {
            case Key.Up when _menuOpen: MoveHighlight(-1); break;
            case Key.Down when _menuOpen: MoveHighlight(+1); break;

            // Closed, the page keys change channel.
            case Key.PageUp:
                if (_menuOpen) MoveHighlight(-8);
                else Zap(false);
                break;
            case Key.PageDown:
                if (_menuOpen) MoveHighlight(+8);
                else Zap(true);
                break;

            case Key.Enter:
            case Key.Space:
                if (!_menuOpen) OpenMenu();
                else if (_catActive) { if (_catIndex < _catRows.Count) BrowseCategory(_catRows[_catIndex].Id); }
                else if (_listIndex < _rows.Count) Activate(_rows[_listIndex]);
                break;

            case Key.Left:
            case Key.Right:
                if (_menuOpen)
                {
                    // Toward the panel's edge moves into the categories,
                    // the other way back into the channels.
                    bool toward = IsTowardEdge(e.Key);
                    // Moving into the categories needs at least one category; moving back into the
                    // channels is always allowed.
                    if (toward != _catActive && (!toward || _catRows.Count > 0))
                    {
                        _catActive = toward;
                        ShowHighlights();
                    }
                }
                ShowBar();
                break;

            default:
                // Keys the router does not take are left unhandled so they bubble on, but they
                // still reveal the bars.
                if (!_keys.Handle(e.Key)) { ShowBar(); return; }
                break;
        }

        e.Handled = true;
    }

    // ------------------------------------------------------------------
    // Close
    // ------------------------------------------------------------------
    private void Close()
    {
        if (_disposed) return;
        ReportClose();
        Nav.Back();
    }

    private bool _closeReported;

    /// <summary>
    /// Tells the caller which channel, and which category, the player closed on.
    /// </summary>
    private void ReportClose()
    {
        // Close and Unloaded both report, and this flag keeps the callback to one call.
        if (_closeReported) return;
        _closeReported = true;
        _onClose?.Invoke(_channel, _categoryId!);
    }

    private void OnUnloaded(object sender, RoutedEventArgs e)
    {
        _keyHooks.Detach();
        _watchBeat.Stop();

        if (_staticHooked is { } hwnd)
        {
            hwnd.RemoveHook(StaticColourHook);
            _staticHooked = null;
        }

        VideoWindow.SetKeepAwake(false);

        // Unloaded can come more than once; the rest runs only the first time.
        if (_disposed) return;
        _disposed = true;

        ReportClose();
        _bars.Stop();

        _clicks.Reset();

        _panelIdle.Stop();
        _volumeTimer.Stop();
        _zapTimer.Stop();
        _heldTimer.Stop();
        _sampler.Stop();
        _push.Stop();
        _menuSlide.Stop();
        Nav.SetImmersive(false);

        var player = _player;
        // The field is cleared first, so every callback and timer that reads _player sees null
        // from here on.
        _player = null;
        Video.MediaPlayer = null;

        if (player is null) return;
        player.Playing -= OnVlcPlaying;
        player.EncounteredError -= OnVlcBroken;
        player.EndReached -= OnVlcBroken;

        // Stopped and disposed off the UI thread, after any stop still running.
        var previous = _stopping;
        // Dispose waits for any stop still in flight, so the player is never disposed under a
        // running Stop.
        _ = Task.Run(async () =>
        {
            await previous;
            player.Stop();
            player.Dispose();
        });
    }
}
