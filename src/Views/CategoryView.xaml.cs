using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Renteno.Models;
using Renteno.Network;
using Renteno.Storage;
using Renteno.ViewModels;

namespace Renteno.Views;

/// <summary>Whole-category grid: a genre, the latest releases or the latest
/// episodes, laid out as cards. Further batches keep arriving as the viewer
/// scrolls near the bottom.</summary>
public partial class CategoryView : UserControl
{
    private const int EpisodesCategoryLimit = 120;

    private readonly string _name;
    private readonly int    _genreId;
    private readonly string _type;
    private readonly CategoryKind _kind;

    private bool _fetched;
    private int  _loaded;
    private bool _atEnd;
    private bool _loadingMore;

    public ObservableCollection<object> Items { get; } = new();
    private readonly HashSet<string> _seen = new();

    public CategoryView(string name, int genreId, string type,
                        CategoryKind kind = CategoryKind.Genre)
    {
        InitializeComponent();
        DataContext = this;

        _name    = name;
        _genreId = genreId;
        _type    = type;
        _kind    = kind;

        PageTitle.Text         = name;
        StatusLabel.Text       = Config.Localized.Ui.LoadFailed;
        RetryButton.Content    = Config.Localized.Ui.Retry;

        Loaded   += OnLoaded;
        Unloaded += OnUnloaded;
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        FavoritesStore.Changed += OnFavoriteChanged;
        WatchStore.Changed     += OnWatchChanged;
        CardsHost.AddHandler(ScrollViewer.ScrollChangedEvent,
                             new ScrollChangedEventHandler(OnScroll));

        // Loaded fires again each time the view is re-shown. Handlers are re-attached every time,
        // but the first fetch runs only once.
        if (_fetched) return;
        _fetched = true;
        _ = LoadAsync();
    }

    private void OnUnloaded(object sender, RoutedEventArgs e)
    {
        // The stores raise static events, so detaching here keeps an unloaded view from being
        // updated.
        FavoritesStore.Changed -= OnFavoriteChanged;
        WatchStore.Changed     -= OnWatchChanged;
        CardsHost.RemoveHandler(ScrollViewer.ScrollChangedEvent,
                                new ScrollChangedEventHandler(OnScroll));
    }

    private async Task LoadAsync()
    {
        FailedPanel.Visibility = Visibility.Collapsed;
        Busy.Visibility        = Visibility.Visible;

        var page = await FetchPageAsync(0);
        Busy.Visibility = Visibility.Collapsed;

        // An empty first batch counts as a failure, so the viewer gets the retry panel.
        if (page == null || page.Count == 0)
        {
            FailedPanel.Visibility = Visibility.Visible;
            return;
        }
        Append(page);
    }

    /// <summary>
    /// A batch shorter than this size marks the end in Append, so it has to match the limit each
    /// fetch asks for.
    /// </summary>
    private int PageSize => _kind switch
    {
        CategoryKind.Latest    => 100,
        CategoryKind.Episodes  => EpisodesCategoryLimit,
        _ => 100,
    };

    /// <summary>Fetches one batch starting at `offset`, mapped to cards: the
    /// latest episodes, the trending items of the type, or the items of the
    /// matching genre section.</summary>
    private async Task<List<CardVM>?> FetchPageAsync(int offset)
    {
        switch (_kind)
        {
            case CategoryKind.Episodes:
            {
                var cards = await ApiClient.FetchLatestEpisodesAsync(EpisodesCategoryLimit, offset);
                return cards?.Select(CardVM.From).ToList();
            }
            case CategoryKind.Latest:
            {
                var items = await ApiClient.FetchTrendingAsync(_type, offset);
                return items?.Select(i => CardVM.From(i, false)).ToList();
            }
            default:
            {
                var sections = await ApiClient.FetchGenreAsync(_type, _genreId, limit: 100, offset);
                // Falls back from matching the genre id, to matching the name, to the first
                // section.
                var section = sections?.FirstOrDefault(s => s.TmdbId == _genreId)
                           ?? sections?.FirstOrDefault(s => s.Name == _name)
                           ?? sections?.FirstOrDefault();
                return section?.Items.Select(i => CardVM.From(i, false)).ToList();
            }
        }
    }

    private void Append(List<CardVM> page)
    {
        int added = 0;
        foreach (var card in page)
        {
            // Cards are de-duplicated by ImdbId across all batches, so a repeated id is skipped.
            if (_seen.Add(card.Item.ImdbId))
            {
                Items.Add(card);
                added++;
            }
        }
        // The server's position moves by the whole batch, kept or dropped as a duplicate.
        _loaded += page.Count;
        // A page that adds nothing or comes up short is the end — stop asking for more.
        if (added == 0 || page.Count < PageSize) _atEnd = true;
    }

    private async void OnScroll(object sender, ScrollChangedEventArgs e)
    {
        // Nothing is loaded yet while the first load is pending or has failed. Paging waits for
        // it.
        if (_atEnd || _loadingMore || _loaded == 0) return;
        // Only load when within one viewport of the bottom, and never while
        // the viewport has no height yet.
        if (e.ViewportHeight <= 0) return;
        // Loads once the bottom edge is within one viewport of the end. With an extent of 3000 and
        // a viewport of 800, loading starts at an offset of 1400 or more.
        if (e.VerticalOffset + e.ViewportHeight < e.ExtentHeight - e.ViewportHeight) return;

        // ScrollChanged keeps firing during the await, so this flag stops a second fetch from
        // overlapping the first.
        _loadingMore = true;
        try
        {
            // The offset is the count of items the server has sent, duplicates dropped included.
            var page = await FetchPageAsync(_loaded);
            // A failed later batch just ends paging, with no retry panel. The cards already shown
            // stay put.
            if (page == null) { _atEnd = true; return; }
            Append(page);
        }
        finally { _loadingMore = false; }
    }

    private void OnFavoriteChanged(string imdbId, bool isFavorite)
    {
        foreach (var c in Items.OfType<CardVM>().Where(v => v.Item.ImdbId == imdbId))
            c.IsFavorite = isFavorite;
    }

    private void OnWatchChanged()
    {
        // The event carries no id, so every card is refreshed.
        foreach (var c in Items.OfType<CardVM>())
            c.Watched = WatchStore.FractionFor(c.Item.ImdbId);
    }

    private void OnOpenChannel(object sender, RoutedEventArgs e) { }

    private void OnOpenCategory(object sender, MouseButtonEventArgs e) { }

    private void OnRetry(object sender, RoutedEventArgs e) => _ = LoadAsync();
}
