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
        // The page was pointed at the episode the player played.
        Assert.Equal(new(1, 4), DetailPick.Of("iptv-detail-1", seasons, 1, 2));
        WatchStore.Remove("iptv-detail-1");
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
}
