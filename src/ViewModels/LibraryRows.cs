using System.Collections.Generic;
using System.Linq;
using Renteno.Iptv;
using Renteno.Network;
using Renteno.Storage;

namespace Renteno.ViewModels;

/// <summary>
/// What the Library page draws, without the page: the sections of <see cref="LibraryOrder.Order"/>
/// less the hidden ones, in that order, each with its cards.
/// </summary>
public static class LibraryRows
{
    /// <summary>
    /// The rows, none while <see cref="LibraryOrder.HoldsVisible"/> is false. A section with no card
    /// is left out; People carries no cards and stands while <see cref="FavoritePeopleStore"/> holds anyone.
    /// </summary>
    public static List<(LibrarySection Section, List<CardVM> Cards)> Build()
    {
        if (!LibraryOrder.HoldsVisible()) return [];
        var cards = LibraryOrderRules.Default.ToDictionary(s => s, _ => new List<CardVM>());
        // Newest first; an entry whose IPTV account or snapshot is gone has no card.
        foreach (var w in WatchStore.All.Where(w => LibraryOrder.FavouriteVisible(w.ImdbId, w.IsSeries)).OrderByDescending(w => w.UpdatedAt))
            if (IptvCards.LibraryCard(w.ImdbId, continueRow: true) is { } card) cards[LibrarySection.Continue].Add(card);
        var ids = FavoritesStore.Ids.Where(id => LibraryOrder.FavouriteVisible(id)).ToList();
        var items = ContentCache.Peek(ids).ToDictionary(i => i.ImdbId);
        foreach (var id in ids)
        {
            // The folder HoldsVisible gives it: anime and short as starred, IPTV by kind, a catalogue
            // title by the type the cache holds, and none while the cache holds nothing of it.
            var item = items.GetValueOrDefault(id);
            LibrarySection? section = FavoritesStore.IsAnimeId(id) ? LibrarySection.FavAnime
                : FavoritesStore.IsShortId(id) ? LibrarySection.FavShort
                : IptvIds.Parse(id)?.Kind switch
                {
                    IptvKind.Live => LibrarySection.FavChannels,
                    IptvKind.Movie => LibrarySection.FavMovies,
                    IptvKind.Series => LibrarySection.FavSeries,
                    _ => item is null ? null : item.IsSeries ? LibrarySection.FavSeries : LibrarySection.FavMovies,
                };
            var card = IptvIds.IsIptvId(id) ? IptvCards.LibraryCard(id, false) : item is null ? null : CardVM.From(item, false);
            if (section is { } s && card is not null) cards[s].Add(card);
        }
        return [.. LibraryOrder.Order.Where(s => !LibraryOrder.IsHidden(s)
                && (s == LibrarySection.FavPeople ? FavoritePeopleStore.All.Count > 0 : cards[s].Count > 0))
            .Select(s => (s, cards[s]))];
    }
}
