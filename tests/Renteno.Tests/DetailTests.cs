using Renteno.Iptv;
using Renteno.Models;
using Renteno.Network;
using Renteno.Storage;
using Renteno.Stubs.AppApi;
using Renteno.Views;
using Xunit;

namespace Renteno.Tests;

/// <summary>The IPTV title page and player: the episode the page points at after a play, the beat an
/// episode sends, and the page's "More like this".</summary>
public class DetailTests
{
    [Fact]
    public void AnEpisodePlayedToItsEndLeavesThePageOnTheNextListedOne()
    {
        // Season 1 lists no episode 3, so the next after 2 is 4.
        List<SeasonInfo> seasons = [new() { Season = 1, Episodes = 4, EpisodeNumbers = [1, 2, 4] }];
        WatchRecorder.Record("iptv-detail-1", "tv", 1, 2, 58_000, 60_000, seasons);
        // The page was pointed at the episode the player played, with nothing stored before.
        Assert.Equal(new(1, 4), DetailPick.Back("iptv-detail-1", seasons, 1, 2, null));
        WatchStore.Remove("iptv-detail-1");
    }

    [Fact]
    public void AnEpisodePickedOnThePageStaysAfterAPlayThatStoredNothing()
    {
        List<SeasonInfo> seasons = [new() { Season = 1, Episodes = 3 }, new() { Season = 2, Episodes = 3 }];
        WatchRecorder.Record("iptv-detail-2", "tv", 2, 2, 25 * 60_000, 50 * 60_000, seasons);
        Assert.Equal(new(2, 2), DetailPick.Of("iptv-detail-2", seasons, null, null));
        var seen = DetailPick.Stored("iptv-detail-2");
        // S1E2 picked and played for five seconds, too short to be stored.
        WatchRecorder.Record("iptv-detail-2", "tv", 1, 2, 5_000, 50 * 60_000, seasons);
        Assert.Equal(new(1, 2), DetailPick.Back("iptv-detail-2", seasons, 1, 2, seen));
        WatchStore.Remove("iptv-detail-2");
    }

    [Fact]
    public async Task AnEpisodesBeatReachesTheServerWithItsSeasonAndEpisode()
    {
        // The subject PlayerView's heartbeat sends for an episode.
        await using var api = await AppApiServer.StartAsync();
        Environment.SetEnvironmentVariable("RENTENO_APP_API_URL", api.BaseUrl);
        AppApi.DeviceToken = "viewer";
        ReferralClient.Beat(new WatchSubject("iptv", "301", 2, 3, "Harbour"), 60);
        for (var i = 0; i < 50 && api.WatchedSeconds("viewer", "iptv", "301", 2, 3) < 60; i++) await Task.Delay(100);
        AppApi.DeviceToken = null;
        Environment.SetEnvironmentVariable("RENTENO_APP_API_URL", null);
        Assert.Equal(60, api.WatchedSeconds("viewer", "iptv", "301", 2, 3));
    }

    [Fact]
    public void MoreLikeThisPutsGenreMatchesFirstAndTakesNoStrangerWithoutAGenre()
    {
        IptvItem Film(string id, string category, string genre) => new(IptvKind.Movie, id, id, "", category, Genre: genre);
        var section = new IptvSection([], [Film("x", "a", "Drama"), Film("a1", "a", "Comedy"), Film("a2", "a", "drama/War"),
            Film("b1", "b", "Drama"), Film("b2", "b", "Comedy")]);
        Assert.Equal(["a2", "a1", "b1"], IptvSimilar.Of(section, section.Items[0]).Select(i => i.Id));
    }

    [Fact]
    public void MoreLikeThisIsTheSameForATitleOpenedFromTheAllRow()
    {
        IptvItem Film(string id, string category) => new(IptvKind.Movie, id, id, "", category);
        var section = new IptvSection([new("a", "A"), new("b", "B")], [Film("x", "a"), Film("a1", "a"), Film("b1", "b")]);
        var fromAll = section.WithAll("All").ItemsOf(IptvSection.AllId).First(i => i.Id == "x");
        Assert.Equal(["a1"], DetailPick.Similar(section, fromAll, null).Select(i => i.Id));
    }
}
