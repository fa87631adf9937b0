using Renteno.Models;
using Renteno.Storage;
using Xunit;

namespace Renteno.Tests;

/// <summary>Watch progress, player memory and favourites as the player and the cards write them.</summary>
public class StoreWatchTests
{
    [Fact]
    public void ProgressIsPutReadAsAFractionAndRemoved()
    {
        WatchStore.Remove("tt0000001");
        WatchRecorder.Record("tt0000001", "movie", 0, 0, 30_000, 120_000);
        Assert.Equal(0.25, WatchStore.FractionFor("tt0000001"));
        Assert.Equal(30_000, WatchRecorder.StoredPosition("tt0000001", null, null));

        // A series episode played to its end rolls over to the next season's first episode.
        WatchRecorder.Record("tt0000002", "tv", 1, 3, 57_000, 60_000,
            [new SeasonInfo { Season = 1, Episodes = 3 }, new SeasonInfo { Season = 2, Episodes = 2 }]);
        Assert.Equal(0, WatchRecorder.StoredPosition("tt0000002", 1, 3));
        Assert.Contains(WatchStore.All, w => w.ImdbId == "tt0000002" && w.Season == 2 && w.Episode == 1);

        WatchRecorder.Record("tt0000001", "movie", 0, 0, 119_000, 120_000);
        Assert.Equal(0, WatchStore.FractionFor("tt0000001"));
        WatchStore.Remove("tt0000002");
        Assert.DoesNotContain(WatchStore.All, w => w.ImdbId is "tt0000001" or "tt0000002");
    }

    [Fact]
    public void TheLivePlayersAspectIsRememberedOnlyWhileSwitchedOn()
    {
        // As IptvLivePlayerView records the aspect on a change and reads it when it opens.
        PlayerMemory.RememberAspect = false;
        PlayerMemory.RecordAspect(applies: true, 2);
        Assert.Equal(0, PlayerMemory.StartAspect(applies: true));

        PlayerMemory.RememberAspect = true;
        PlayerMemory.RecordAspect(applies: true, 2);
        Assert.Equal(2, PlayerMemory.StartAspect(applies: true));

        // Switching it off and on again starts over at Auto.
        PlayerMemory.RememberAspect = false;
        PlayerMemory.RememberAspect = true;
        Assert.Equal(0, PlayerMemory.StartAspect(applies: true));
        PlayerMemory.RememberAspect = false;
    }

    [Fact]
    public void AFavouriteKeepsTheKindItWasStarredAs()
    {
        var anime = new ContentItem { ImdbId = "an-test-1", Title = "A", IsAnime = true };
        FavoritesStore.RemoveWhere(id => id == anime.ImdbId);
        var seen = new List<(string, bool)>();
        Action<string, bool> note = (id, on) => seen.Add((id, on));
        FavoritesStore.Changed += note;
        try
        {
            Assert.True(FavoritesStore.Toggle(anime));
            Assert.True(FavoritesStore.IsAnimeId(anime.ImdbId));
            Assert.Equal(LockedContent.Anime, MenuLock.Classify(anime.ImdbId));
            Assert.False(FavoritesStore.Toggle(anime));
            Assert.False(FavoritesStore.Contains(anime.ImdbId));
        }
        finally { FavoritesStore.Changed -= note; }
        Assert.Equal([(anime.ImdbId, true), (anime.ImdbId, false)], seen);
    }
}
