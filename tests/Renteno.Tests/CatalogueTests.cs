/*
 * Runs ApiClient's catalogue calls against a local app API server. A fresh server is started for
 * each test, and the client finds it through the environment variable it reads. Each test seeds
 * titles on the server, fetches a page, and checks the order and fields that come back. One test
 * parses a facets body directly. Another shows that an unreachable server yields null instead of
 * an exception.
 */
using Renteno.Network;
using Renteno.Stubs.AppApi;
using Xunit;
using Title = Renteno.Stubs.AppApi.AppApiServer.Title;

namespace Renteno.Tests;

public class CatalogueTests : IAsyncLifetime
{
    /// <summary>
    /// Set in InitializeAsync. xUnit builds a new class instance for every fact, so each test gets
    /// its own server and an empty title list.
    /// </summary>
    AppApiServer _api = null!;

    public async Task InitializeAsync()
    {
        _api = await AppApiServer.StartAsync();
        Environment.SetEnvironmentVariable("RENTENO_APP_API_URL", _api.BaseUrl);
    }

    public async Task DisposeAsync()
    {
        // Cleared before the server goes away, so the address does not outlive the server it
        // points at.
        Environment.SetEnvironmentVariable("RENTENO_APP_API_URL", null);
        await _api.DisposeAsync();
    }

    [Fact]
    public async Task AGenrePageIsFoundByItsIdThenByItsName()
    {
        _api.Add(new Title("tt1", "Heat", "movie", 1995, (28, "Action")));
        _api.Add(new Title("tt2", "Vizontele", "movie", 2001, (28, "Action"), (null, "Yerli")));
        _api.Add(new Title("tt3", "Lost", "tv", 2004, (28, "Action")));
        _api.Add(new Title("tt4", "Eşkıya", "movie", 1996, (null, "Yerli")));

        // With id 28 the server returns one section. Its items run newest first, so tt2 (2001)
        // comes before tt1 (1995), and the tv title tt3 is left out.
        var byId = await ApiClient.FetchGenreAsync("movie", 28, limit: 100, 0);
        var action = Assert.Single(byId!);
        Assert.Equal((28, "Action"), (action.TmdbId, action.Name));
        Assert.Equal(["tt2", "tt1"], action.Items.Select(i => i.ImdbId));

        // A genre the server holds by name only: every section comes back, and the name picks it.
        var all = await ApiClient.FetchGenreAsync("movie", 0, limit: 100, 0);
        var yerli = all!.Single(s => s.Name == "Yerli");
        Assert.Equal(0, yerli.TmdbId);
        Assert.Equal(["tt4", "tt2"], yerli.Items.Select(i => i.ImdbId));
    }

    [Fact]
    public async Task TheLatestTitlesArePagedByOffset()
    {
        _api.Add(new Title("tt1", "Heat", "movie", 1995));
        _api.Add(new Title("tt2", "Lost", "tv", 2004));
        _api.Add(new Title("tt3", "Ronin", "movie", 1998));
        _api.Add(new Title("tt4", "Fargo", "movie", 1996));
        _api.Add(new AppApiServer.Episode("tt2", "Lost", "http://127.0.0.1/e1.jpg"));
        _api.Add(new AppApiServer.Episode("tt2", "Lost", "http://127.0.0.1/e2.jpg"));

        var first = await ApiClient.FetchTrendingAsync("movie", 0);
        // The order is neither by year (tt3 is 1998, tt4 is 1996) nor by insertion among all
        // titles: the tv title tt2 is skipped and the movies run from last added to first. Year
        // comes back as a string. Offset 2 skips tt4 and tt3, leaving only tt1.
        Assert.Equal(["tt4", "tt3", "tt1"], first!.Select(i => i.ImdbId));
        Assert.Equal("1996", first[0].Year);
        var rest = await ApiClient.FetchTrendingAsync("movie", 2);
        Assert.Equal("tt1", Assert.Single(rest!).ImdbId);

        var episodes = await ApiClient.FetchLatestEpisodesAsync(1, 1);
        Assert.Equal(new("tt2", "Lost", "http://127.0.0.1/e1.jpg"), Assert.Single(episodes!));
    }

    [Fact]
    public void AFacetsBodyWithNonNumberFieldsSkipsOrZeroesThem()
    {
        var facets = Renteno.Models.CategoryFacets.Parse("""
            {"total":"many","genres":[{"tmdbId":"28","name":"Action","count":4},
              {"tmdbId":null,"name":"Yerli"},{"tmdbId":18,"name":"Drama","count":null}]}
            """)!;
        // "many" is not a number, so the total becomes 0. The genre with a string tmdbId and the
        // one with a null id are dropped, and Drama's null count becomes 0.
        Assert.Equal(0, facets.Total);
        Assert.Equal(new Renteno.Models.FacetGenre(18, "Drama", 0), Assert.Single(facets.Genres));
    }

    [Fact]
    public async Task AFailedCallGivesNull()
    {
        // Disposing the server first makes the call fail at the connection, and the client turns
        // that failure into null.
        await _api.DisposeAsync();
        Assert.Null(await ApiClient.FetchTrendingAsync("movie", 0));
    }
}
