using Renteno.Config;
using Renteno.Iptv;
using Renteno.Network;
using Renteno.Storage;
using Renteno.Stubs.IptvProvider;
using Renteno.ViewModels;
using Renteno.Views;
using Xunit;

namespace Renteno.Tests;

/// <summary>
/// What the IPTV screens show and play, through the classes they call: the card and title page of
/// a series (IptvCards), the stream a play resolves (IptvPlay), and the report on a picked M3U
/// file (IptvFileReport); against the provider stand-in.
/// </summary>
public sealed class ScreensTests : IAsyncLifetime
{
    // Season 2 skips its second episode, so its highest number is more than it holds.
    const string Lineup = """
        #EXTM3U
        #EXTINF:-1 group-title="Films",The Heist
        /movie/201.mkv
        #EXTINF:-1 tvg-logo="http://127.0.0.1/harbour.png" group-title="Drama",Harbour S01 E01
        /series/301.mp4
        #EXTINF:-1 group-title="Drama",Harbour S01 E02
        /series/302.mp4
        #EXTINF:-1 group-title="Drama",Harbour S02 E01
        /series/303.mp4
        #EXTINF:-1 group-title="Drama",Harbour S02 E03
        /series/304.mkv
        """;

    readonly string _data = Directory.CreateTempSubdirectory("screens-provider").FullName;
    IptvProviderServer _provider = null!;
    XtreamAccount _account = null!;
    IptvCatalogue _catalogue = null!;

    public async Task InitializeAsync()
    {
        File.WriteAllText(Path.Combine(_data, "playlist.m3u"), Lineup);
        File.WriteAllText(Path.Combine(_data, "users.txt"), "anna s3cret\n");
        _provider = await IptvProviderServer.StartAsync(_data);
        _account = (XtreamAccount)IptvAccount.XtreamFromInput(_provider.BaseUrl, "anna", "s3cret")!;
        _catalogue = await IptvRepository.LoadAsync(_account, reload: true);
    }

    public async Task DisposeAsync()
    {
        await _provider.DisposeAsync();
        Directory.Delete(_data, recursive: true);
    }

    [Fact]
    public async Task ASeriesCardOpensItsTitlePageWithSeasonsAndPlayableEpisodes()
    {
        var show = Assert.Single(_catalogue.Series.Items);
        var opened = 0;
        var card = IptvCards.Card(_account, show, () => opened++);
        Assert.Equal((IptvIds.Of(_account, show), "tv", "Harbour"), (card.Item.ImdbId, card.Item.Type, card.Item.Title));
        Assert.Equal((false, null, 1.5), (card.FitArtwork, card.LabelsOverride, card.ArtRatio));
        card.Open.Execute(null);
        Assert.Equal(1, opened);

        var page = IptvCards.ToTitleDetail(_account, show, (await IptvRepository.DetailsAsync(_account, show))!);
        Assert.Equal(("tv", card.Item.ImdbId), (page.Type, page.ImdbId));
        Assert.Equal([(1, 2), (2, 3)], page.Seasons.Select(s => (s.Season, s.Episodes)));
        Assert.Equal([1, 3], page.Seasons[1].PlayableEpisodes);
        // The meta line counts the episodes there are, not the highest numbers.
        Assert.Contains("2 seasons  ·  4 episodes", page.MetaOverride);

        // The player finishing S2E1 rolls the progress on to the episode that exists, not to E2.
        WatchRecorder.Record(page.ImdbId, page.Type, 2, 1, 59_000, 60_000, page.Seasons);
        Assert.Equal((2, 3), WatchStore.All.Where(w => w.ImdbId == page.ImdbId).Select(w => (w.Season, w.Episode)).Single());

        // An entry with an address of its own reads as a film, whatever its kind.
        var flat = IptvCards.ToTitleDetail(_account, show with { Url = "http://127.0.0.1/x.mp4" }, IptvDetails.Empty);
        Assert.Equal(("movie", 0), (flat.Type, flat.Seasons.Count));
    }

    [Fact]
    public async Task APlayResolvesTheAddressAndHeadersOfAFilmAndOfAnEpisode()
    {
        var film = (await new IptvPlay(_account, _catalogue.Movies.Items[0]).ResolveAsync(0, 0, default)).Stream!;
        Assert.Equal($"{_provider.BaseUrl}/movie/anna/s3cret/201.mkv", film.Url);
        Assert.Equal([film.Url], film.Urls);
        Assert.Equal(IptvRepository.UserAgent, film.Headers["User-Agent"]);

        // The episode's address comes off the series details, fetched on first need.
        var play = new IptvPlay(_account, _catalogue.Series.Items[0]);
        Assert.Equal($"{_provider.BaseUrl}/series/anna/s3cret/304.mkv", (await play.ResolveAsync(2, 3, default)).Stream!.Url);
        Assert.Equal([1, 2], play.Seasons.Select(s => s.Season));
        // An episode the details do not hold plays nothing rather than a guessed address.
        Assert.Null((await play.ResolveAsync(2, 2, default)).Stream);

        // A playlist address carries its own headers after the bar; they ride along, its agent kept.
        const string Raw = "http://127.0.0.1/movie/film.mp4|User-Agent=Box%2F1&Referer=http%3A%2F%2F127.0.0.1%2F";
        var file = new M3uFileAccount(null, "films.m3u", "#EXTM3U\n#EXTINF:-1,Film\n" + Raw + "\n");
        var entry = M3uFile.Parse(file.Content).Catalogue.Movies.Items[0];
        var stream = (await new IptvPlay(file, entry).ResolveAsync(0, 0, default)).Stream!;
        var (url, headers) = IptvTarget.Split(Raw);
        Assert.Equal(url, stream.Url);
        Assert.Equal(headers.OrderBy(h => h.Key), stream.Headers.OrderBy(h => h.Key));
    }

    [Fact]
    public void APickedFileWithABadLineReportsItsLineAndReason()
    {
        var text = """
            #EXTM3U
            #EXTINF:-1,Good
            http://127.0.0.1/live/1.ts
            #EXTINF:-1,Broken
            not an address
            #EXTINF:-1,Nothing
            """;
        // The steps IptvFileReport.ReadAsync takes; ReadAsync itself names IptvView, which cannot load here.
        Assert.Null(M3uFile.Check("mine.m3u", text));
        var (_, report) = M3uFile.Parse(text);
        Assert.Equal([(4, "Broken", IptvFileStrings.Ui.ReasonBad), (6, "Nothing", IptvFileStrings.Ui.ReasonMissing)],
            report.Problems.Select(p => (p.Line, p.Name, IptvFileReport.ReasonText(p.Reason))));
        Assert.Equal("3 entries · 1 added · 2 broken lines skipped", IptvFileReport.Summary(report));
    }
}
