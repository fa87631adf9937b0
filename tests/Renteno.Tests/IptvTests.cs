/*
 * Runs the IPTV account path end to end against a local provider server. The server serves one
 * lineup, from files written into a temporary folder, both as Xtream lists and as an M3U playlist.
 * The tests build accounts from form-style input and load them through IptvRepository into live,
 * movie and series sections. They then check stream and episode addresses, the failure kind each
 * bad source gives, and how IptvStore keeps, renames, activates and removes accounts across a
 * simulated relaunch. A last test checks that the account list is uploaded to the app API.
 * InitializeAsync empties the stored account list so that no test sees accounts left by another.
 */
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Renteno.Iptv;
using Renteno.Network;
using Renteno.Storage;
using Renteno.Stubs.AppApi;
using Renteno.Stubs.IptvProvider;
using Xunit;

namespace Renteno.Tests;

/// <summary>
/// The IPTV panel's non-UI path, as IptvView and IptvAccountsView call it: build an account from
/// the form, load it with IptvRepository, keep it with IptvStore; against the provider stand-in.
/// </summary>
public sealed class IptvTests : IAsyncLifetime
{
    // The provider's lineup; the stand-in serves it as Xtream lists and as an M3U playlist.
    const string Lineup = """
        #EXTM3U
        #EXTINF:-1 tvg-logo="http://127.0.0.1/news.png" group-title="News",News One
        /live/101.ts
        #EXTINF:-1 group-title="News",News Two
        /live/102.m3u8
        #EXTINF:-1 group-title="Sport",Sport One
        /live/103.ts
        #EXTINF:-1 group-title="Films" rating="7.5" year="2019" plot="A heist.",The Heist
        /movie/201.mkv
        #EXTINF:-1 group-title="Drama",Harbour S01 E01
        /series/301.mp4
        #EXTINF:-1 group-title="Drama",Harbour S01 E02
        /series/302.mp4
        #EXTINF:-1 group-title="Drama",Harbour S02 E01
        /series/303.mp4
        """;

    /// <summary>
    /// A new temporary folder for each test instance. DisposeAsync deletes it along with everything
    /// the tests saved there.
    /// </summary>
    readonly string _data = Directory.CreateTempSubdirectory("iptv-provider").FullName;
    IptvProviderServer _provider = null!;

    /// <summary>
    /// The playlist address for the valid login. It is used both as an M3U account and as a
    /// download source for the saved-file case.
    /// </summary>
    string PlaylistUrl => $"{_provider.BaseUrl}/get.php?username=anna&password=s3cret&type=m3u_plus";

    public async Task InitializeAsync()
    {
        File.WriteAllText(Path.Combine(_data, "playlist.m3u"), Lineup);
        // One login per line, user then password. The test expects the second login to be answered
        // as expired.
        File.WriteAllText(Path.Combine(_data, "users.txt"), "anna s3cret\nold pass Expired\n");
        // An HTML page instead of a playlist, so loading it as M3U has to fail.
        File.WriteAllText(Path.Combine(_data, "portal.html"), "<!DOCTYPE html><html><body>Sign in</body></html>");
        _provider = await IptvProviderServer.StartAsync(_data);
        foreach (var account in IptvStore.Accounts.ToList()) IptvStore.RemoveAccount(account);
    }

    public async Task DisposeAsync()
    {
        await _provider.DisposeAsync();
        Directory.Delete(_data, recursive: true);
    }

    [Fact]
    public async Task AnXtreamAccountLoadsItsLiveMovieAndSeriesLists()
    {
        // Typed without a scheme and with a trailing slash, as a user might.
        var account = (XtreamAccount)IptvAccount.XtreamFromInput(_provider.BaseUrl["http://".Length..] + "/", "anna", "s3cret")!;
        var catalogue = await IptvRepository.LoadAsync(account, reload: true);
        Assert.True(IptvStore.AddAccount(account));

        Assert.Equal(["News One", "News Two", "Sport One"], catalogue.Live.Items.Select(i => i.Name));
        // Categories keep the order in which their group titles first appear: News, then Sport.
        // Films and Drama belong to the movie and series sections.
        Assert.Equal(["News", "Sport"], catalogue.Live.Categories.Select(c => c.Name));
        var movie = Assert.Single(catalogue.Movies.Items);
        // The extension comes from the movie's path. Rating and year come back as the strings
        // given in the lineup.
        Assert.Equal(("The Heist", "mkv", "7.5", "2019"), (movie.Name, movie.Ext, movie.Rating, movie.Year));
        // The three Harbour episode lines collapse into one series item for the Xtream account.
        var show = Assert.Single(catalogue.Series.Items);
        Assert.Equal("Harbour", show.Name);

        // A channel's own container wins over the catalogue's.
        Assert.Equal("ts", catalogue.LiveExt);
        // The second channel's path ends in .m3u8, so its address keeps m3u8 even though the live
        // default is ts. The login sits inside the Xtream live path.
        Assert.EndsWith("/live/anna/s3cret/102.m3u8", IptvRepository.StreamUrl(account, catalogue.Live.Items[1], catalogue.LiveExt));

        var series = await IptvRepository.DetailsAsync(account, show);
        // Seasons 1 and 2 come from S01 and S02 in the names. Episode(1, 2) is the second line,
        // served as 302.mp4.
        Assert.Equal([1, 2], series!.Seasons);
        Assert.EndsWith("/series/anna/s3cret/302.mp4", IptvRepository.EpisodeUrl(account, series.Episode(1, 2)!));
        Assert.Equal("A heist.", (await IptvRepository.DetailsAsync(account, movie))!.Plot);
    }

    [Fact]
    public async Task AnM3uAddressAndALocalM3uFileLoadTheSameLists()
    {
        // Unlike the Xtream load, the three episode lines stay three separate series items here.
        var account = IptvAccount.M3uFromInput(PlaylistUrl)!;
        var catalogue = await IptvRepository.LoadAsync(account, reload: true);
        Assert.Equal((3, 1, 3), (catalogue.Live.Items.Count, catalogue.Movies.Items.Count, catalogue.Series.Items.Count));
        Assert.Equal(["News", "Sport"], catalogue.Live.Categories.Select(c => c.Name));
        var channel = catalogue.Live.Items[1];
        // For an M3U account the stream address is the playlist entry's own URL, unchanged.
        Assert.Equal(channel.Url, IptvRepository.StreamUrl(account, channel, catalogue.LiveExt));

        // The same playlist saved with a byte order mark and picked as a file, read the way IptvFileReport reads it.
        using var http = new HttpClient();
        var path = Path.Combine(_data, "saved.m3u");
        // Puts the UTF-8 byte order mark in front of the downloaded playlist. The test then
        // expects Check and Parse to report nothing, so Decode has to cope with the mark.
        File.WriteAllBytes(path, [0xEF, 0xBB, 0xBF, .. await http.GetByteArrayAsync(PlaylistUrl)]);
        var text = M3uFile.Decode(File.ReadAllBytes(path));
        Assert.Null(M3uFile.Check("saved.m3u", text));
        var (_, report) = M3uFile.Parse(text);
        Assert.Empty(report.Problems);
        var fromFile = await IptvRepository.LoadAsync(new M3uFileAccount(null, "saved.m3u", text), reload: true);
        // Loading from the file and from the address yield the same series URLs, in the same
        // order.
        Assert.Equal(catalogue.Series.Items.Select(i => i.Url), fromFile.Series.Items.Select(i => i.Url));
    }

    [Fact]
    public async Task AWrongPasswordAnExpiredLoginAndAWebPageGiveTheirFailures()
    {
        // Loads the account with a reload and returns the Failure carried by the IptvException
        // that must be thrown; any other outcome fails the test.
        async Task<IptvFailure> FailureOf(IptvAccount? account) =>
            (await Assert.ThrowsAsync<IptvException>(() => IptvRepository.LoadAsync(account!, reload: true))).Failure;

        Assert.Equal(IptvFailure.Auth, await FailureOf(IptvAccount.XtreamFromInput(_provider.BaseUrl, "anna", "wrong")));
        Assert.Equal(IptvFailure.Expired, await FailureOf(IptvAccount.XtreamFromInput(_provider.BaseUrl, "old", "pass")));
        // An HTML body served where a playlist is expected is classed as a Network failure.
        Assert.Equal(IptvFailure.Network, await FailureOf(IptvAccount.M3uFromInput(_provider.BaseUrl + "/portal.html")));

        // A playlist whose connection drops after the headers, partway through the body.
        using var cut = new TcpListener(IPAddress.Loopback, 0);
        // Port 0 lets the system pick a free port, which is read back from LocalEndpoint.
        cut.Start();
        var serve = Task.Run(async () =>
        {
            using var client = await cut.AcceptTcpClientAsync();
            var stream = client.GetStream();
            // Waits for at least one byte of the request, then promises 100000 bytes of body but
            // sends only the header line. The client is disposed on leaving the block, so the body
            // ends early.
            await stream.ReadAtLeastAsync(new byte[4096], 1);
            await stream.WriteAsync("HTTP/1.1 200 OK\r\nContent-Length: 100000\r\n\r\n#EXTM3U\n"u8.ToArray());
        });
        Assert.Equal(IptvFailure.Network, await FailureOf(IptvAccount.M3uFromInput($"http://127.0.0.1:{((IPEndPoint)cut.LocalEndpoint).Port}/cut.m3u")));
        // Awaiting the serving task brings out any exception it threw.
        await serve;
        // A blank field builds no account, which the form shows as "fill every field".
        Assert.Null(IptvAccount.XtreamFromInput(_provider.BaseUrl, "anna", ""));
    }

    [Fact]
    public async Task AccountsAreRenamedActivatedAndRemovedAndTheListSurvivesARelaunch()
    {
        var xtream = IptvAccount.XtreamFromInput(_provider.BaseUrl, "anna", "s3cret")! with { Name = "Home" };
        var m3u = IptvAccount.M3uFromInput(PlaylistUrl)!;
        foreach (var account in new[] { xtream, m3u })
        {
            await IptvRepository.LoadAsync(account, reload: true);
            IptvStore.AddAccount(account);
        }
        IptvStore.Activate(xtream);
        // The name is given with spaces around it, and after the relaunch DisplayName reads
        // "Playlist", so the stored name is trimmed.
        IptvStore.Rename(m3u, " Playlist ");
        // Hides a category on the Xtream account, so the removal below can show that its
        // arrangement is dropped as well.
        IptvArrangeStore.SetHidden(xtream, IptvKind.Live, "1", true);

        // A relaunch: the store reads its files again on the next use.
        typeof(IptvStore).GetField("_accountRead", BindingFlags.NonPublic | BindingFlags.Static)!.SetValue(null, false);
        // Order and names come back from the files: Home first, as it was added, then the M3U
        // account under its trimmed name.
        Assert.Equal(["Home", "Playlist"], IptvStore.Accounts.Select(a => a.DisplayName));
        Assert.Equal(xtream, IptvStore.Account);

        IptvStore.RemoveAccount(xtream);
        // Removing the active account makes the remaining one active. Its record now carries the
        // new name, so it equals m3u only with Name set.
        Assert.Equal(m3u with { Name = "Playlist" }, IptvStore.Account);
        // Removal deletes the cached catalogue and the arrangement of the removed account only;
        // the other account's catalogue stays.
        Assert.Null(IptvCatalogueStore.Read(xtream));
        Assert.NotNull(IptvCatalogueStore.Read(m3u));
        Assert.Empty(IptvArrangeStore.Tab(xtream, IptvKind.Live).Hidden);
    }

    [Fact]
    public async Task TheAccountListIsUploadedToTheAppApi()
    {
        await using var api = await AppApiServer.StartAsync();
        var before = Environment.GetEnvironmentVariable("RENTENO_APP_API_URL");
        Environment.SetEnvironmentVariable("RENTENO_APP_API_URL", api.BaseUrl);
        try
        {
            var account = IptvAccount.XtreamFromInput(_provider.BaseUrl, "anna", "s3cret")!;
            IptvStore.AddAccount(account);
            // The id the uploaded list uses to name its active account.
            var id = IptvAccountList.Id(account);
            // The upload lands after AddAccount returns, so the test polls the server up to 100
            // times at 50 ms, about five seconds in all, until the active id matches.
            for (var i = 0; i < 100 && api.IptvAccountList()?.GetProperty("activeId").GetString() != id; i++) await Task.Delay(50);
            var list = api.IptvAccountList()!.Value;
            Assert.Equal(id, list.GetProperty("activeId").GetString());
            // The first uploaded account carries the username typed into the form.
            Assert.Equal("anna", list.GetProperty("accounts")[0].GetProperty("account").GetProperty("username").GetString());
        }
        finally { Environment.SetEnvironmentVariable("RENTENO_APP_API_URL", before); }
    }
}
