namespace Renteno.ViewModels;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Renteno.Config;
using Renteno.Helpers;
using Renteno.Iptv;
using Renteno.Models;
using Renteno.Network;
using Renteno.Storage;
using Renteno.Views;

/// <summary>
/// <para>
/// An entry of a playlist turned into what the app already shows, so a playlist reuses every
/// poster, strip, banner and glass card instead of adding a presentation of its own.
/// PlaysDirectly reaches the player straight away, as a channel plays already.
/// </para>
/// </summary>
public static class IptvCards
{
    /// <summary>
    /// Series entries become "tv" and everything else, live included, becomes "movie"; the id is
    /// the one IptvIds composes, so favourites and progress key on it.
    /// </summary>
    public static ContentItem ToItem(IptvAccount account, IptvItem item) => new()
    {
        ImdbId = IptvIds.Of(account, item),
        Title = item.Name,
        Year = item.Year ?? "",
        Type = item.Kind == IptvKind.Series ? "tv" : "movie",
        PosterUrl = Image(item.Icon),
        ImdbRating = Rating(item.Rating),
    };

    public static string Image(string url) => Images.WithUserAgent(url, IptvRepository.UserAgent);

    /// <summary>
    /// Only a positive number parsed with the invariant culture counts; it is capped at 10 and
    /// shown with one decimal, so "8.25" gives "8.3" and "12" gives "10.0". Zero, negatives and
    /// text give null.
    /// </summary>
    public static string Rating(string raw) =>
        double.TryParse(raw, NumberStyles.Float, CultureInfo.InvariantCulture, out var r) && r > 0
            ? Math.Min(r, 10).ToString("0.0", CultureInfo.InvariantCulture)
            : null;

    /// <summary>
    /// A live card fits its artwork and takes the caller's ratio, falling back to 1.5 like every
    /// other card. A continue-row card both plays directly and may be removed from the row.
    /// </summary>
    public static CardVM Card(IptvAccount account, IptvItem item, Action open, bool continueRow = false, double? liveRatio = null)
    {
        var content = ToItem(account, item);
        var live = item.Kind == IptvKind.Live;
        return new CardVM
        {
            Item = content,
            IsFavorite = FavoritesStore.Contains(content.ImdbId),
            Watched = WatchStore.FractionFor(content.ImdbId),
            CanRemoveFromContinue = continueRow,
            PlaysDirectly = continueRow,
            OpenOverride = open,
            BeforeFavoriteToggle = () => Keep(account, item),
            FitArtwork = live,
            LabelsOverride = live ? IptvStore.LiveNames : null,
            ArtRatio = live && liveRatio is { } ratio ? ratio : 1.5,
        };
    }

    /// <summary>
    /// Remember what an entry's category pages already delivered. An entry opened from a
    /// favourites or all row keeps the category it was stored under, so starring it does not
    /// write a category that no row reads again.
    /// </summary>
    public static void Keep(IptvAccount account, IptvItem item)
    {
        // These two ids name aggregate rows rather than a served category, so the stored
        // snapshot's category is put back, or an empty one when nothing was stored.
        if (item.CategoryId is "★fav" or "★all")
        {
            var kept = IptvStore.Snapshot(IptvIds.Of(account, item));
            item = item with { CategoryId = kept?.CategoryId ?? "" };
        }
        IptvStore.Remember(account, item);
    }

    public static void OpenDetail(IptvAccount account, IptvItem item)
    {
        Keep(account, item);
        Nav.Push(DetailView.ForIptv(account, item));
    }

    /// <summary>
    /// Play an entry dropped from a favourites row — or any other list that is not the one tuned
    /// to its category — and carry that list (<paramref name="categoryId"/>) into the channel, so
    /// the previous / next arrows step through exactly what the row offers instead of the
    /// category the entry came from, which is empty or different. The tuner shown again when the
    /// player closes names the same list the arrows walk.
    /// </summary>
    public static void PlayChannel(IptvAccount account, IptvItem channel, string categoryId,
        Action<IptvItem, string> onClose = null)
    {
        Keep(account, channel);
        Nav.Push(new IptvLivePlayerView(account, channel, categoryId, onClose));
    }

    /// <summary>
    /// The card a tile catalogue, a presentation shortcut or the continue row shows for one
    /// stored entry, or null once its server is gone or the entry left its cache. Live jumps
    /// straight to the channel, carrying its category list. Continue resumes the stored
    /// progress, because opening too would replace that very progress with a new session. Every
    /// other surface opens the title and leaves the launch to the user's choice there.
    /// </summary>
    public static CardVM LibraryCard(string id, bool continueRow)
    {
        var account = IptvStore.AccountOf(id);
        // Null when the account is gone or no snapshot of the entry survives, so callers must skip
        // null cards.
        if (account == null || IptvStore.Snapshot(id) is not { } stored) return null;
        var item = stored.ToItem();
        Action open = item.Kind == IptvKind.Live
            // Every open first sets this account's cached lists in, so a channel never plays off
            // a sibling server's list.
            ? () => { IptvStore.Activate(account); PlayChannel(account, item with { CategoryId = "★fav" }, "★fav"); }
            : continueRow ? () => { IptvStore.Activate(account); Resume(account, item); }
            : () => { IptvStore.Activate(account); Nav.ShowIptv(DetailView.ForIptv(account, item)); };
        return Card(account, item, open, continueRow);
    }

    /// <summary>
    /// Stored progress holds no playlist to seek through, so jumping straight to the player would
    /// play without the episode switcher.
    /// Open the detail view pointed at the stored episode with the resume armed instead: the
    /// switcher, the position and a way back up.
    /// </summary>
    public static void Resume(IptvAccount account, IptvItem item)
    {
        var id = IptvIds.Of(account, item);
        // Without stored progress there is nothing to resume, so the plain detail view opens.
        if (WatchStore.All.FirstOrDefault(r => r.ImdbId == id) is not { } record)
        {
            Nav.Push(DetailView.ForIptv(account, item));
            return;
        }
        // One details request is shared by the detail view and the player.
        var details = IptvRepository.DetailsAsync(account, item);
        var view = DetailView.ForIptv(account, item,
            record.IsSeries ? record.Season : null,
            record.IsSeries ? record.Episode : null, details);
        // The detail view is pushed below the player so closing the player lands on the episode it
        // played.
        Nav.Push(view);
        Nav.Push(new PlayerView(
            id, record.Type, item.Name,
            record.IsSeries ? record.Season : null,
            record.IsSeries ? record.Episode : null,
            record.PositionMs, null, iptv: new IptvPlay(account, item, null, details),
            onEpisodeReady: view.ShowPlayingEpisode));
    }

    /// <summary>
    /// <para>
    /// An entry turned into the app's title meta — the very shape a tile detail reads, carrying its
    /// seasons but resolving no episode. A flat entry has no playlist of its own, so it reads as a film.
    /// </para>
    /// </summary>
    public static TitleDetail ToTitleDetail(IptvAccount account, IptvItem item, IptvDetails d)
    {
        // Only an implicit series, one with no address of its own, gets seasons; empty seasons are
        // dropped and seasons sort by number. The episode count is the highest number, so seasons
        // with gaps report more than they hold.
        var seasons = item.Kind == IptvKind.Series && item.Url == null
            ? d.Episodes.Where(kv => kv.Value.Count > 0).OrderBy(kv => kv.Key)
                .Select(kv => new SeasonInfo
                {
                    Season = kv.Key,
                    Episodes = kv.Value.Max(e => e.Number),
                    EpisodeNumbers = kv.Value.Select(e => e.Number).ToList(),
                }).ToList()
            : [];
        var year = d.Year ?? item.Year ?? "";
        // The total counts only playable episodes, which may be fewer than the per-season maximum
        // used above.
        var n = seasons.Sum(s => s.PlayableEpisodes.Count);
        // The season and episode counting strings are reused from the anime metadata.
        var t = Localized.Ui;
        var meta = new List<string> { year };
        if (seasons.Count > 0)
        {
            meta.Add(string.Format(seasons.Count == 1 ? t.AnimeSeasonOne : t.AnimeSeasonMany, seasons.Count));
            meta.Add(string.Format(n == 1 ? t.AnimeEpisodeOne : t.AnimeEpisodeMany, n));
        }
        meta.AddRange(d.Genres.Take(3));
        return new TitleDetail
        {
            ImdbId = IptvIds.Of(account, item),
            Type = seasons.Count > 0 ? "tv" : "movie",
            Year = year,
            Title = item.Name,
            Overview = d.Plot ?? "",
            PosterUrl = Image(d.Cover ?? item.Icon),
            BackdropUrl = Image(d.Backdrop ?? d.Cover ?? item.Icon),
            ImdbRating = d.Rating ?? Rating(item.Rating),
            RatingSource = "★",
            Genres = d.Genres.ToList(),
            Cast = d.CastNames.Select((n, i) => new CastMember { Name = n, Order = i }).ToList(),
            Seasons = seasons,
            MetaOverride = string.Join("  ·  ", meta.Where(p => !string.IsNullOrWhiteSpace(p))),
        };
    }
}
