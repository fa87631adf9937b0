using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Renteno.Config;
using Renteno.Helpers;
using Renteno.Iptv;
using Renteno.Models;
using Renteno.Network;
using Renteno.Storage;
using Renteno.ViewModels;

namespace Renteno.Views;

/// <summary>
/// A title's page: its art, name, meta line and overview, the season and episode to play, and
/// Play. A series picks its season and episode through the <see cref="EpisodePicker"/>.
/// </summary>
public partial class DetailView : UserControl
{
    private readonly IptvAccount _account;
    private readonly IptvItem _item;
    private readonly Task<IptvDetails?> _detailsTask;
    private IptvDetails? _details;
    private TitleDetail? _title;
    private int? _season;
    private int? _episode;
    /// <summary>
    /// Whether the open picker lists episodes rather than seasons.
    /// </summary>
    private bool _pickingEpisode;

    private DetailView(IptvAccount account, IptvItem item, int? season, int? episode, Task<IptvDetails?> details)
    {
        InitializeComponent();
        _account = account;
        _item = item;
        _season = season;
        _episode = episode;
        _detailsTask = details;
        // The entry's own name and picture show while the details load.
        TitleText.Text = item.Name;
        Art.Source = Bitmap(IptvCards.Image(item.Icon));
        PlayButton.Content = Localized.Ui.Play;
        Picker.Picked += OnPicked;
        PreviewKeyDown += OnKey;
        PreviewTextInput += (_, e) => e.Handled = PickerLayer.IsVisible && Picker.HandleText(e.Text);
        Loaded += OnLoaded;
    }

    /// <summary>
    /// The page of an IPTV entry, pointed at <paramref name="season"/>/<paramref name="episode"/>
    /// when given. A details request already under way is shared rather than made again.
    /// </summary>
    public static DetailView ForIptv(IptvAccount account, IptvItem item, int? season = null, int? episode = null,
        Task<IptvDetails?>? details = null) =>
        new(account, item, season, episode, details ?? IptvRepository.DetailsAsync(account, item));

    /// <summary>
    /// Points the page at the episode the player is playing, so closing the player lands on it.
    /// </summary>
    public void ShowPlayingEpisode(int season, int episode)
    {
        _season = season;
        _episode = episode;
        PaintEpisode();
    }

    private async void OnLoaded(object sender, RoutedEventArgs e)
    {
        // Loaded comes again each time the player above closes; the details are read once.
        if (_title is not null) return;
        // A failed request leaves the entry's own name and picture with no seasons; the play then
        // asks for the details again.
        _details = await _detailsTask;
        _title = IptvCards.ToTitleDetail(_account, _item, _details ?? IptvDetails.Empty);
        TitleText.Text = _title.Title;
        MetaText.Text = _title.MetaOverride ?? "";
        OverviewText.Text = _title.Overview;
        Art.Source = Bitmap(_title.BackdropUrl) ?? Art.Source;
        if (_title.Seasons.Count > 0)
        {
            // Without an episode asked for, the page opens on the one last watched, else on the
            // first.
            var record = WatchStore.All.FirstOrDefault(r => r.ImdbId == _title.ImdbId && r.IsSeries);
            var pick = EpisodePickerRules.InitialPick(_title.Seasons.Select(Playable).ToList(),
                _season is { } asked && _episode is { } n ? new EpisodeRef(asked, n) : null,
                record is null ? null : new EpisodeRef(record.Season, record.Episode), null);
            (_season, _episode) = (pick.Season, pick.Episode);
            SeasonButton.Visibility = EpisodeButton.Visibility = Visibility.Visible;
        }
        PaintEpisode();
        PlayButton.IsEnabled = true;
    }

    private void PaintEpisode()
    {
        if (_season is not { } season || _episode is not { } episode) return;
        var ui = AuraStrings.Ui;
        SeasonButton.Content = string.Format(CultureInfo.CurrentCulture, ui.PickerSeason, season);
        EpisodeButton.Content = string.Format(CultureInfo.CurrentCulture, ui.PickerEpisode, episode);
    }

    private void OnPlay(object sender, RoutedEventArgs e)
    {
        if (_title is null) return;
        var series = _title.Seasons.Count > 0;
        int? season = series ? _season : null;
        int? episode = series ? _episode : null;
        Nav.Push(new PlayerView(
            _title.ImdbId, _title.Type, _item.Name, season, episode,
            WatchRecorder.StoredPosition(_title.ImdbId, season, episode), _title.Seasons,
            iptv: new IptvPlay(_account, _item, _details),
            onEpisodeReady: ShowPlayingEpisode));
    }

    private void OnSeasonButton(object sender, RoutedEventArgs e)
    {
        if (_title is null) return;
        var ui = AuraStrings.Ui;
        _pickingEpisode = false;
        Picker.ShowSeasons(ui.PickerSeasons, _title.Seasons.Select(s => new PickerSeasonRow(s.Season)
        {
            Title = string.Format(CultureInfo.CurrentCulture, ui.PickerSeason, s.Season),
            Meta = string.Format(CultureInfo.CurrentCulture, ui.EpisodeCount, s.PlayableEpisodes.Count),
            Selected = s.Season == _season,
        }).ToList());
        OpenPicker();
    }

    private void OnEpisodeButton(object sender, RoutedEventArgs e)
    {
        if (_title?.Seasons.FirstOrDefault(s => s.Season == _season) is not { } season) return;
        var ui = AuraStrings.Ui;
        _pickingEpisode = true;
        Picker.ShowEpisodes(string.Format(CultureInfo.CurrentCulture, ui.PickerSeason, season.Season),
            season.PlayableEpisodes.Select(n => new PickerEpisodeRow(n)
            {
                Title = _details?.Episode(season.Season, n)?.Title is { Length: > 0 } name
                    ? name
                    : string.Format(CultureInfo.CurrentCulture, ui.PickerEpisode, n),
                Selected = n == _episode,
            }).ToList(), _episode, null);
        OpenPicker();
    }

    /// <summary>
    /// A season picked moves to its first episode; an episode picked is the one Play plays.
    /// </summary>
    private void OnPicked(int value)
    {
        if (_pickingEpisode)
        {
            _episode = value;
        }
        else if (_title?.Seasons.FirstOrDefault(s => s.Season == value) is { } season)
        {
            _season = season.Season;
            _episode = EpisodePickerRules.SeasonLanding(Playable(season));
        }
        ClosePicker();
        PaintEpisode();
    }

    private void OpenPicker()
    {
        Picker.Reset();
        Picker.Fit(360, ActualHeight - 48);
        PickerLayer.Visibility = Visibility.Visible;
        Picker.AnimateIn();
    }

    private void ClosePicker() => Picker.AnimateOut(() => PickerLayer.Visibility = Visibility.Collapsed);

    // A click beside the menu closes it.
    private void OnPickerLayerClick(object sender, MouseButtonEventArgs e)
    {
        if (e.OriginalSource == PickerLayer) ClosePicker();
    }

    // The open menu takes the keys; Escape closes it.
    private void OnKey(object sender, KeyEventArgs e)
    {
        if (!PickerLayer.IsVisible) return;
        if (e.Key == Key.Escape)
        {
            ClosePicker();
            e.Handled = true;
            return;
        }
        e.Handled = Picker.HandleKey(e.Key);
    }

    private static SeasonPlayable Playable(SeasonInfo season) => new(season.Season, season.PlayableEpisodes);

    private static BitmapImage? Bitmap(string? url) =>
        Uri.TryCreate(url, UriKind.Absolute, out var uri) ? new BitmapImage(uri) : null;
}
