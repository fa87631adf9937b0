using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using LibVLCSharp.Shared;
using Renteno.Config;
using Renteno.Helpers;
using Renteno.Models;
using Renteno.Playback;
using Renteno.Storage;
using Renteno.ViewModels;
using MediaPlayer = LibVLCSharp.Shared.MediaPlayer;

namespace Renteno.Views;

/// <summary>
/// Plays one film or episode from a position, and keeps its watch progress: every few seconds
/// while it plays, when it ends and when the view closes.
/// </summary>
public partial class PlayerView : UserControl, IPlayerSurface
{
    /// <summary>How often the position is written while playing.</summary>
    private static readonly TimeSpan RecordEvery = TimeSpan.FromSeconds(10);

    private readonly string _id;
    private readonly string _type;
    private readonly int? _season;
    private readonly int? _episode;
    private readonly long _positionMs;
    private readonly IReadOnlyList<SeasonInfo>? _seasons;
    private readonly IptvPlay _iptv;
    private readonly Action<int, int>? _onEpisodeReady;
    private readonly DispatcherTimer _recordTimer = new() { Interval = RecordEvery };
    private readonly CancellationTokenSource _cts = new();
    /// <summary>Reports the film or episode being watched.</summary>
    private readonly WatchHeartbeat _watchBeat;
    private MediaPlayer? _player;
    /// <summary>The position VLC last reported, in ms; written on VLC's thread.</summary>
    private long _timeMs;
    private bool _started;
    private bool _closed;

    /// <param name="seasons">The series' seasons, so a finished episode rolls over into the next;
    /// null takes those the play resolves.</param>
    /// <param name="onEpisodeReady">Told the season and episode once an episode starts playing.</param>
    public PlayerView(string id, string type, string title, int? season, int? episode, long positionMs,
        IReadOnlyList<SeasonInfo>? seasons, IptvPlay iptv, Action<int, int>? onEpisodeReady)
    {
        InitializeComponent();
        _id = id;
        _type = type;
        _season = season;
        _episode = episode;
        _positionMs = positionMs;
        _seasons = seasons;
        _iptv = iptv;
        _onEpisodeReady = onEpisodeReady;
        StatusText.Text = title;
        _recordTimer.Tick += (_, _) => Record();
        _watchBeat = new WatchHeartbeat(
            () => _player is { } p && !_closed ? (p.IsPlaying, p.Time) : (false, -1),
            () => new Network.WatchSubject("iptv", _iptv.Item.Id, _season, _episode, _iptv.Item.Name));
        Loaded += OnLoaded;
        Unloaded += OnUnloaded;
    }

    private async void OnLoaded(object sender, RoutedEventArgs e)
    {
        if (_started) return;
        _started = true;
        QuietRestart.PlayerViewsOpen++;
        _watchBeat.Start();
        var libVlc = await VlcEngine.ReadyAsync();
        if (_closed) return;
        if (libVlc is null) { Fail(); return; }

        Network.SourceWalk walk;
        try
        {
            walk = await _iptv.ResolveAsync(_season ?? 0, _episode ?? 0, _cts.Token);
        }
        catch (OperationCanceledException)
        {
            return;
        }
        if (_closed) return;
        if (walk.Stream is not { } stream) { Fail(); return; }

        var player = new MediaPlayer(libVlc) { EnableHardwareDecoding = true };
        player.Playing += OnVlcPlaying;
        player.TimeChanged += OnVlcTime;
        player.EndReached += OnVlcEnded;
        player.EncounteredError += OnVlcError;
        _player = player;
        Video.MediaPlayer = player;

        using var media = new Media(libVlc, new Uri(stream.Url));
        if (stream.Headers.TryGetValue("User-Agent", out var agent))
            media.AddOption($":http-user-agent={agent}");
        if (stream.Headers.TryGetValue("Referer", out var referer) && referer.Length > 0)
            media.AddOption($":http-referrer={referer}");
        // A resume starts where the stored progress left off.
        if (_positionMs > 0)
            media.AddOption(":start-time=" + (_positionMs / 1000.0).ToString(CultureInfo.InvariantCulture));
        player.Play(media);
    }

    private void OnVlcPlaying(object? sender, EventArgs e) => Dispatcher.BeginInvoke(() =>
    {
        if (_closed) return;
        StatusText.Visibility = Visibility.Collapsed;
        VideoWindow.SetKeepAwake(true);
        _recordTimer.Start();
        if (_season is { } season && _episode is { } episode) _onEpisodeReady?.Invoke(season, episode);
    });

    private void OnVlcTime(object? sender, MediaPlayerTimeChangedEventArgs e) => Interlocked.Exchange(ref _timeMs, e.Time);

    /// <summary>
    /// The last position heard is recorded, which at the true end rolls a series on or retires
    /// the title, and the player closes.
    /// </summary>
    private void OnVlcEnded(object? sender, EventArgs e) => Dispatcher.BeginInvoke(() =>
    {
        if (_closed) return;
        Record();
        if (Nav.Current == this) Nav.Back();
    });

    private void OnVlcError(object? sender, EventArgs e) => Dispatcher.BeginInvoke(() =>
    {
        if (!_closed) Fail();
    });

    private void Fail()
    {
        _recordTimer.Stop();
        VideoWindow.SetKeepAwake(false);
        StatusText.Text = Localized.Ui.LoadFailed;
        StatusText.Visibility = Visibility.Visible;
    }

    private void Record()
    {
        if (_player is { } player)
            WatchRecorder.Record(_id, _type, _season ?? 0, _episode ?? 0, Interlocked.Read(ref _timeMs),
                player.Length, _seasons ?? _iptv.Seasons);
    }

    private void OnUnloaded(object sender, RoutedEventArgs e)
    {
        // Unloaded can come more than once; the player closes the first time.
        if (_closed || !_started) return;
        _closed = true;
        _cts.Cancel();
        _recordTimer.Stop();
        _watchBeat.Stop();
        VideoWindow.SetKeepAwake(false);
        QuietRestart.PlayerViewsOpen--;
        // The position is kept before the player goes.
        Record();
        var player = _player;
        _player = null;
        if (player is null) return;
        player.Playing -= OnVlcPlaying;
        player.TimeChanged -= OnVlcTime;
        player.EndReached -= OnVlcEnded;
        player.EncounteredError -= OnVlcError;
        Video.MediaPlayer = null;
        // Stop can block inside libvlc, so the player is stopped and disposed off this thread.
        VlcCalls.Retire(player, "player closed");
    }
}
