using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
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
    /// <summary>The stored progress as it stood at the last pick; a play that changes it moves the page.</summary>
    private WatchProgress? _seen;
    /// <summary>How many lines of the overview show before "Read more".</summary>
    private const int OverviewLines = 4;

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
    /// when given, else at the stored progress (<see cref="DetailPick"/>). A details request already
    /// under way is shared rather than made again.
    /// </summary>
    public static DetailView ForIptv(IptvAccount account, IptvItem item, int? season = null, int? episode = null,
        Task<IptvDetails?>? details = null) =>
        new(account, item, season, episode, details ?? IptvRepository.DetailsAsync(account, item));

    /// <summary>
    /// Points the page at the episode the player is playing, so closing the player lands on it
    /// unless that play stored progress elsewhere.
    /// </summary>
    public void ShowPlayingEpisode(int season, int episode)
    {
        _season = season;
        _episode = episode;
        PaintEpisode();
    }

    private async void OnLoaded(object sender, RoutedEventArgs e)
    {
        // Loaded comes again each time the player or another page above closes; the details are
        // read once, and the page follows the stored progress only when a play changed it.
        if (_title is not null) { Pick(back: true); return; }
        // A failed request leaves the entry's own name and picture with no seasons; the play then
        // asks for the details again.
        _details = await _detailsTask;
        ShowDetails();
        PlayButton.IsEnabled = true;
    }

    /// <summary>
    /// Paints the page from the details, or from the entry alone when they failed.
    /// </summary>
    private void ShowDetails()
    {
        _title = IptvCards.ToTitleDetail(_account, _item, _details ?? IptvDetails.Empty);
        TitleText.Text = _title.Title;
        MetaText.Text = _title.MetaOverride ?? "";
        ShowOverview(_title.Overview);
        Art.Source = Bitmap(_title.BackdropUrl) ?? Art.Source;
        ShowSimilar();
        Pick();
    }

    /// <summary>
    /// A series points at the episode <see cref="DetailPick.Of"/> gives, or <see cref="DetailPick.Back"/>
    /// when the page is shown again, with its season and episode buttons.
    /// </summary>
    private void Pick(bool back = false)
    {
        if (_title!.Seasons.Count == 0) return;
        var pick = back ? DetailPick.Back(_title.ImdbId, _title.Seasons, _season, _episode, _seen)
            : DetailPick.Of(_title.ImdbId, _title.Seasons, _season, _episode);
        (_season, _episode) = (pick.Season, pick.Episode);
        _seen = DetailPick.Stored(_title.ImdbId);
        SeasonButton.Visibility = EpisodeButton.Visibility = Visibility.Visible;
        PaintEpisode();
    }

    /// <summary>
    /// A long overview is cut at a word to <see cref="OverviewLines"/> lines and ends in "Read
    /// more", which shows it whole.
    /// </summary>
    private void ShowOverview(string text)
    {
        OverviewText.Text = text;
        OverviewText.UpdateLayout();
        var more = DetailStrings.Ui.ReadMore;
        if (OverviewText.ActualWidth <= 0 || Fits(text)) return;
        var link = new Hyperlink(new Run(more));
        link.Click += (_, _) => OverviewText.Text = text;
        OverviewText.Text = OverviewCutRules.Cut(text, t => Fits(t + OverviewCutRules.Ellipsis + more)) + OverviewCutRules.Ellipsis;
        OverviewText.Inlines.Add(link);
    }

    private bool Fits(string text)
    {
        var typeface = new Typeface(OverviewText.FontFamily, OverviewText.FontStyle, OverviewText.FontWeight, OverviewText.FontStretch);
        var measured = new FormattedText(text, CultureInfo.CurrentCulture, OverviewText.FlowDirection, typeface,
            OverviewText.FontSize, OverviewText.Foreground, VisualTreeHelper.GetDpi(OverviewText).PixelsPerDip)
        { MaxTextWidth = OverviewText.ActualWidth };
        // Half a line of slack keeps the rounding of the line heights from dropping a whole line.
        return measured.Height < (OverviewLines + 0.5) * OverviewText.FontSize * OverviewText.FontFamily.LineSpacing;
    }

    /// <summary>
    /// "More like this": <see cref="IptvSimilar.Of"/> over the arranged section, each card opening
    /// its own page.
    /// </summary>
    private void ShowSimilar()
    {
        var section = IptvRepository.CachedFor(_account) is { } catalogue
            ? IptvArrangeStore.Arranged(catalogue, _account, _item.Kind)
            : IptvSection.Empty;
        SimilarHeading.Text = AuraStrings.Ui.Similar;
        SimilarRow.ItemsSource = DetailPick.Similar(section, _item, _details?.Genres)
            .Select(o => IptvCards.Card(_account, o, () => IptvCards.OpenDetail(_account, o))).ToList();
        SimilarHeading.Visibility = SimilarScroller.Visibility =
            SimilarRow.Items.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
    }

    // A wheel turn over the row scrolls it sideways.
    private void OnSimilarWheel(object sender, MouseWheelEventArgs e)
    {
        if (SimilarScroller.ScrollableWidth <= 0) return;
        SimilarScroller.ScrollToHorizontalOffset(SimilarScroller.HorizontalOffset - e.Delta);
        e.Handled = true;
    }

    private void PaintEpisode()
    {
        if (_season is not { } season || _episode is not { } episode) return;
        var ui = AuraStrings.Ui;
        SeasonButton.Content = string.Format(CultureInfo.CurrentCulture, ui.PickerSeason, season);
        EpisodeButton.Content = string.Format(CultureInfo.CurrentCulture, ui.PickerEpisode, episode);
    }

    private async void OnPlay(object sender, RoutedEventArgs e)
    {
        if (_title is null) return;
        // After a failed load the details are asked for again, and the seasons built, first; a page
        // left meanwhile is painted but plays nothing.
        if (_details is null)
        {
            PlayButton.IsEnabled = false;
            _details = await IptvRepository.DetailsAsync(_account, _item);
            PlayButton.IsEnabled = true;
            ShowDetails();
            if (!IsLoaded) return;
        }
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
        // The stored episode, when it is of this season, carries the watched part and the resume.
        var stored = DetailPick.Stored(_title.ImdbId) is { } r && r.Season == season.Season ? r : null;
        Picker.ShowEpisodes(string.Format(CultureInfo.CurrentCulture, ui.PickerSeason, season.Season),
            season.PlayableEpisodes.Select(n =>
            {
                var listed = _details?.Episode(season.Season, n);
                var watched = stored?.Episode == n ? stored : null;
                var left = watched is null ? null : EpisodePickerRules.RemainingMinutes(watched.PositionMs, watched.DurationMs);
                return new PickerEpisodeRow(n)
                {
                    Title = EpisodeNames.Real(listed?.Title, n, _item.Name)
                        ?? string.Format(CultureInfo.CurrentCulture, ui.PickerEpisode, n),
                    Meta = Runtime(listed?.DurationSecs),
                    StillUrl = listed?.Image is { Length: > 0 } still ? IptvCards.Image(still) : null,
                    Progress = watched?.Fraction ?? 0,
                    ContinueText = left is { } minutes
                        ? ui.PickerContinue + " · " + string.Format(CultureInfo.CurrentCulture, ui.PickerMinutesLeft, minutes)
                        : null,
                    Selected = n == _episode,
                };
            }).ToList(), _episode, stored?.Episode);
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

    /// <summary>An episode's length in the runtime strings; empty while unknown.</summary>
    private static string Runtime(int? seconds)
    {
        var ui = AuraStrings.Ui;
        var minutes = (seconds ?? 0) / 60;
        return minutes <= 0 ? ""
            : minutes < 60 ? string.Format(CultureInfo.CurrentCulture, ui.RuntimeMinutes, minutes)
            : string.Format(CultureInfo.CurrentCulture, ui.RuntimeHoursMinutes, minutes / 60, minutes % 60);
    }

    private static BitmapImage? Bitmap(string? url) =>
        Uri.TryCreate(url, UriKind.Absolute, out var uri) ? new BitmapImage(uri) : null;
}

/// <summary>
/// A title page's rules without the page: the episode it points at and its "More like this".
/// </summary>
public static class DetailPick
{
    /// <summary>On first open: the episode asked for, else the stored progress, else the first.</summary>
    public static EpisodeRef Of(string id, IReadOnlyList<SeasonInfo> seasons, int? season, int? episode)
    {
        var stored = Stored(id);
        return EpisodePickerRules.InitialPick(seasons.Select(s => new SeasonPlayable(s.Season, s.PlayableEpisodes)).ToList(),
            season is { } asked && episode is { } n ? new EpisodeRef(asked, n) : null,
            stored is null ? null : new EpisodeRef(stored.Season, stored.Episode), null);
    }

    /// <summary>
    /// Back on the page: the stored progress when a play wrote it since <paramref name="seen"/> was
    /// read (a finished episode has moved it on to the next listed one), else the episode shown.
    /// </summary>
    public static EpisodeRef Back(string id, IReadOnlyList<SeasonInfo> seasons, int? season, int? episode, WatchProgress? seen) =>
        Stored(id) is { } now && now.UpdatedAt != seen?.UpdatedAt ? Of(id, seasons, null, null) : Of(id, seasons, season, episode);

    /// <summary>
    /// <see cref="IptvSimilar.Of"/> for the title as it stands in the arranged section, so one
    /// opened from the All or Favourites row, restamped to that row, keeps its own category.
    /// </summary>
    public static List<IptvItem> Similar(IptvSection section, IptvItem item, IEnumerable<string>? genres) =>
        IptvSimilar.Of(section, section.Items.FirstOrDefault(o => o.Id == item.Id) ?? item, genres);

    /// <summary>The stored progress of the series <paramref name="id"/>, if any.</summary>
    public static WatchProgress? Stored(string id) => WatchStore.All.FirstOrDefault(r => r.ImdbId == id && r.IsSeries);
}
