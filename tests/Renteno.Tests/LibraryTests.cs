/*
 * Checks what LibraryRows.Build puts on the Library page from favourites. Starred IPTV channels
 * and films and a starred catalogue series are grouped by section in the order LibraryOrder keeps.
 * Hidden sections and PIN-locked destinations are left out. The second test clears the in-memory
 * favourites and content cache by reflection, so the card has to come back from the favourites
 * file. Each test undoes its stars, order, lock and account in finally.
 */
using System.Collections;
using System.Reflection;
using Renteno.Helpers;
using Renteno.Iptv;
using Renteno.Models;
using Renteno.Network;
using Renteno.Storage;
using Renteno.ViewModels;
using Xunit;

namespace Renteno.Tests;

/// <summary>What the Library page (Views/LibraryView.cs) draws, through LibraryRows.</summary>
public class LibraryTests
{
    [Fact]
    public void StarredTitlesLandInTheirShownSectionsInTheStoredOrder()
    {
        var account = new M3uFileAccount(null, "library.m3u", "#EXTM3U");
        var series = new ContentItem { ImdbId = "tt7000001", Title = "Harbour", Type = "tv" };
        Assert.True(IptvStore.AddAccount(account));
        try
        {
            // Starred from their cards, as the IPTV page's heart does.
            var channel = new IptvItem(IptvKind.Live, "1", "News", "", "news");
            var film = new IptvItem(IptvKind.Movie, "2", "The Heist", "", "films");
            // Runs each card's ToggleFavorite command to star the item; the callback passed in
            // does nothing.
            foreach (var item in new[] { channel, film }) IptvCards.Card(account, item, () => { }).ToggleFavorite.Execute(null);
            FavoritesStore.Toggle(series);
            // Moving FavSeries two places up puts it ahead of the movie and channel sections,
            // which gives the order asserted below.
            LibraryOrder.Move(LibrarySection.FavSeries, -2);
            // IPTV favourites are keyed by IptvIds.Of, which combines account and item, not by the
            // item's own id.
            string live = IptvIds.Of(account, channel), movie = IptvIds.Of(account, film);
            Assert.Equal([(LibrarySection.FavSeries, series.ImdbId), (LibrarySection.FavMovies, movie), (LibrarySection.FavChannels, live)], Rows());

            LibraryOrder.ToggleHidden(LibrarySection.FavChannels);
            // With the channel section hidden and the Series destination locked behind a new PIN,
            // only the movie row remains.
            Assert.True(MenuLock.SetPinAndLock("2468", NavDestination.Series));
            Assert.Equal([(LibrarySection.FavMovies, movie)], Rows());
        }
        finally
        {
            MenuLock.Remove("2468");
            LibraryOrder.Reset();
            FavoritesStore.Toggle(series);
            IptvStore.RemoveAccount(account);
        }
    }

    [Fact]
    public void AStarredCatalogueTitleIsReadBackFromTheFavouritesFile()
    {
        var film = new ContentItem { ImdbId = "tt7000002", Title = "Dune", Type = "movie", PosterUrl = "http://127.0.0.1/dune.jpg" };
        FavoritesStore.Toggle(film);
        try
        {
            // A restart: the store reads its file again, and nothing of this session is cached.
            typeof(FavoritesStore).GetField("_all", BindingFlags.NonPublic | BindingFlags.Static)!.SetValue(null, null);
            ((IDictionary)typeof(ContentCache).GetField("Items", BindingFlags.NonPublic | BindingFlags.Static)!.GetValue(null)!).Clear();
            var card = Assert.Single(LibraryRows.Build(), r => r.Section == LibrarySection.FavMovies).Cards.Single();
            // Title and poster can come only from the stored favourite, because no cached item is
            // left to supply them.
            Assert.Equal(("Dune", film.PosterUrl), (card.Item.Title, card.Item.PosterUrl));
        }
        finally { FavoritesStore.Toggle(film); }
    }

    /// <summary>
    /// Flattens the rows into (section, id) pairs in the order they are drawn.
    /// </summary>
    static List<(LibrarySection, string)> Rows() =>
        [.. LibraryRows.Build().SelectMany(r => r.Cards.Select(c => (r.Section, c.Item.ImdbId)))];
}
