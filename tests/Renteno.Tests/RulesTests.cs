using Renteno.Iptv;
using Renteno.Network;
using Renteno.Storage;
using Renteno.Views;
using Xunit;

namespace Renteno.Tests;

/// <summary>
/// The rules the IPTV page, the live player, the startup channel and the account forms rest on,
/// grouped by the class that holds each rule.
/// </summary>
public class RulesTests
{
    // ---- IptvArrangement and IptvArrangedMemo: what the IPTV page and the startup-channel list show.

    static IptvItem Item(string id, string category) => new(IptvKind.Live, id, id, "", category);

    static readonly IptvSection Lineup = new(
        [new("n", "News"), new("s", "Sport"), new("a", "Adult"), new("k", "Kids")],
        [Item("n1", "n"), Item("n2", "n"), Item("n3", "n"), Item("s1", "s"), Item("a1", "a"), Item("k1", "k")]);

    static IptvTabArrangement Saved() => new()
    {
        Order = ["s", "gone", "n"],
        Hidden = ["k"],
        Locked = ["a"],
        Channels = { ["n"] = ["n3", "n1"] },
        HiddenChannels = { ["s"] = ["s1"] },
    };

    [Fact]
    public void HiddenLockedAndEmptiedCategoriesLeaveAndSavedOrdersApply()
    {
        var closed = IptvArrangement.Arrange(Lineup, Saved(), locksOpen: false);
        // Sport leads the saved order but every channel of it is hidden; Kids is hidden, Adult locked.
        Assert.Equal(["n"], closed.Categories.Select(c => c.Id));
        // The saved channel order first, then the channel it never named, in provider order.
        Assert.Equal(["n3", "n1", "n2"], closed.Items.Select(i => i.Id));

        var open = IptvArrangement.Arrange(Lineup, Saved(), locksOpen: true);
        Assert.Equal(["n", "a"], open.Categories.Select(c => c.Id));
        Assert.Equal(["n3", "n1", "n2", "a1"], open.Items.Select(i => i.Id));
    }

    [Fact]
    public void TheMemoRebuildsATabOnlyWhenWhatItReadsChanges()
    {
        // The inputs IptvView.InputsFor builds for a tab.
        var memo = new IptvArrangedMemo();
        var tab = Saved();
        var inputs = new IptvArrangedMemo.Inputs("acc", new IptvCatalogue(Lineup, IptvSection.Empty, IptvSection.Empty),
            IptvKind.Live, tab, false, ["n2"], "All", "Favs");
        var first = memo.Get(inputs);
        Assert.Equal([IptvSection.FavoritesId, "n"], first.Categories.Select(c => c.Id));
        // A repaint builds its inputs afresh: an equal favourites list still hits.
        Assert.Same(first, memo.Get(inputs with { Favorites = ["n2"] }));
        Assert.Equal(1, memo.Builds);
        // Opening the locks brings Adult back, and with two categories the All row.
        Assert.Equal([IptvSection.FavoritesId, IptvSection.AllId, "n", "a"],
            memo.Get(inputs with { LocksOpen = true }).Categories.Select(c => c.Id));
        // A saved change hands the page a new tab object, which must not read the old build.
        var shown = tab.WithChannelsHidden("n", ["n1", "n2", "n3"], hidden: false).WithoutChannelOrder("n");
        Assert.Equal(["n1", "n2", "n3"], memo.Get(inputs with { Tab = shown, Favorites = [] }).Items.Select(i => i.Id));
        Assert.Equal(3, memo.Builds);
    }

    // ---- IptvArrangeStore: the IPTV locks follow the menu PIN, and removing the PIN clears them.

    [Fact]
    public async Task IptvLocksHideOnlyWhileAPinIsSetAndGoWithIt()
    {
        var account = new M3uFileAccount(null, "rules-locks.m3u", """
            #EXTM3U
            #EXTINF:-1 group-title="News",News
            http://127.0.0.1/live/1.ts
            #EXTINF:-1 group-title="Late",Late
            http://127.0.0.1/live/2.ts
            """);
        var live = (await IptvRepository.LoadAsync(account, reload: true)).Live.Items;
        Assert.True(IptvStore.AddAccount(account));
        try
        {
            IptvArrangeStore.Update(account, IptvKind.Live, t => { t.Hidden.Add("News"); t.Locked.Add("Late"); return t; });
            IptvArrangeStore.Update(account, IptvKind.Movie, t => { t.Locked.Add("Films"); return t; });
            string news = IptvIds.Of(account, live[0]), late = IptvIds.Of(account, live[1]);
            // The Library's favourite cards ask MenuLock.Hides; with no PIN the locks stand open.
            Assert.True(MenuLock.Hides(news));
            Assert.False(MenuLock.Hides(late));
            Assert.True(MenuLock.SetPin("1357"));
            Assert.True(MenuLock.Hides(late));
            Assert.True(MenuLock.Remove("1357"));
            // Read back from the file: every tab's locks are gone, the hidden category stays.
            var saved = IptvArrangeStore.For(account);
            Assert.False(saved.AnyLocked);
            Assert.Equal(["News"], saved[IptvKind.Live].Hidden);
            Assert.True(MenuLock.Hides(news));
        }
        finally { IptvStore.RemoveAccount(account); }
    }

    // ---- StartupChannelRules: MainWindow.Start and IptvView.PlayStartupChannel.

    [Fact]
    public void TheStartupChannelPlaysOnlyOnAnOpenIptvStartAndLandsInAShownCategory()
    {
        var channel = new StartupChannel("acc", "42", "News One");
        Assert.True(StartupChannelRules.ShouldPlay(true, channel, accountExists: true, iptvLocked: false));
        Assert.False(StartupChannelRules.ShouldPlay(false, channel, accountExists: true, iptvLocked: false));
        Assert.False(StartupChannelRules.ShouldPlay(true, channel, accountExists: false, iptvLocked: false));
        Assert.False(StartupChannelRules.ShouldPlay(true, channel, accountExists: true, iptvLocked: true));

        Assert.Equal("news", StartupChannelRules.LandingCategory("news", [IptvSection.AllId, "news"], IptvSection.AllId));
        // Its category hidden: All takes it in; with no All row either, nothing plays.
        Assert.Equal(IptvSection.AllId, StartupChannelRules.LandingCategory("news", [IptvSection.AllId, "sport"], IptvSection.AllId));
        Assert.Null(StartupChannelRules.LandingCategory("news", ["sport"], IptvSection.AllId));
    }

    // ---- IptvRefreshRule: when IptvRepository refreshes a cached catalogue behind the page.

    [Fact]
    public void ACatalogueIsRefreshedAfterSixHoursButNotRightAfterAFailedTry()
    {
        const long Hour = 3_600_000, Now = 1_000 * Hour;
        var web = new M3uAccount("http://127.0.0.1/list.m3u");
        Assert.False(IptvRefreshRule.Due(web, null, 0, Now));                 // nothing loaded yet
        Assert.False(IptvRefreshRule.Due(web, Now - 5 * Hour, 0, Now));
        Assert.True(IptvRefreshRule.Due(web, Now - 6 * Hour, 0, Now));
        Assert.False(IptvRefreshRule.Due(web, Now - 9 * Hour, Now - Hour, Now)); // a failed try an hour ago
        Assert.True(IptvRefreshRule.Due(web, Now - 9 * Hour, Now - 7 * Hour, Now));
        Assert.True(IptvRefreshRule.Due(web, Now + Hour, 0, Now));            // the clock went back
        Assert.False(IptvRefreshRule.Due(new M3uFileAccount(null, "a.m3u", "#EXTM3U"), Now - 9 * Hour, 0, Now));
    }

    // ---- IptvStreamInfo: the quality line the live player shows (IptvLivePlayerView.Describe).

    [Fact]
    public void TheQualityLineNamesTheCodecAndDropsAMissingSize()
    {
        static string Describe(int width, int height, string fourcc)
        {
            uint code = (uint)(fourcc[0] | fourcc[1] << 8 | fourcc[2] << 16 | fourcc[3] << 24);
            var pixels = IptvStreamInfo.Dimensions(width, height);
            var codec = IptvStreamInfo.VideoCodec(IptvStreamInfo.FourCc(code)) ?? "";
            return IptvStreamInfo.Line(pixels, codec);
        }
        Assert.Equal("1916×940 · H.264", Describe(1916, 940, "avc1"));
        Assert.Equal("HEVC", Describe(0, 0, "hevc"));
        Assert.Equal("MP4V", Describe(0, 720, "mp4v"));
    }

    // ---- IptvAccountName: the name check of the add form (IptvView) and of a rename (IptvAccountsView).

    [Fact]
    public void ANameIsRefusedWhenBlankTooLongOrAnotherAccountsButMayBeTypedBack()
    {
        var home = new M3uAccount("http://127.0.0.1/a.m3u") { Name = "İPTV Home" };
        var other = new M3uAccount("http://127.0.0.1/b.m3u");
        IptvAccount[] accounts = [home, other];
        string otherId = IptvAccountList.Id(other), homeId = IptvAccountList.Id(home);

        Assert.Equal(("", IptvNameProblem.Empty), IptvAccountName.Check("   ", accounts, otherId));
        Assert.Equal(IptvNameProblem.Taken, IptvAccountName.Check(" iptv HOME ", accounts, otherId).Error);
        Assert.Equal(("iptv HOME", IptvNameProblem.None), IptvAccountName.Check(" iptv HOME ", accounts, homeId));
        // Counted in characters as seen: sixty emoji with a skin tone fit, sixty-one letters do not.
        Assert.Equal(IptvNameProblem.None, IptvAccountName.Check(string.Concat(Enumerable.Repeat("👍🏽", 60)), accounts, otherId).Error);
        Assert.Equal(IptvNameProblem.TooLong, IptvAccountName.Check(new string('a', 61), accounts, otherId).Error);
    }

    // ---- IptvAccountList: the ten-account limit the add form checks (IptvView, IptvStore.AddAccount).

    [Fact]
    public void AFullListRefusesANewAccountButReplacesAnExistingOneInPlace()
    {
        var accounts = Enumerable.Range(0, IptvAccountList.MaxAccounts)
            .Select(i => new M3uAccount($"http://127.0.0.1/{i}.m3u") { Name = $"List {i}" }).ToList();
        var list = accounts.Aggregate(IptvAccountList.Empty, (l, a) => l.Add(a));
        var eleventh = new M3uAccount("http://127.0.0.1/10.m3u");
        Assert.False(list.CanAdd(eleventh));
        Assert.Same(list, list.Add(eleventh));

        var again = accounts[2] with { Name = "Kids" };
        Assert.True(list.CanAdd(again));
        var next = list.Add(again);
        Assert.Equal(IptvAccountList.MaxAccounts, next.Count);
        Assert.Equal(again, next.Accounts[2]);
    }

    // ---- M3uFile report: what the picked-file report lists (IptvFileReport).

    [Fact]
    public void ASignedAddressIsKeptAndListedAndADroppedEntryTakesItsHeadersAlong()
    {
        var (catalogue, report) = M3uFile.Parse("""
            #EXTM3U
            #EXTINF:-1,Dropped
            #EXTVLCOPT:http-user-agent=Box/1
            ftp://127.0.0.1/a.ts
            #EXTINF:-1,Plain
            http://127.0.0.1/live/1.ts
            #EXTINF:-1,Signed
            http://127.0.0.1/live/2.ts?play_token=abc
            """);
        Assert.Equal(["http://127.0.0.1/live/1.ts", "http://127.0.0.1/live/2.ts?play_token=abc"],
            catalogue.Live.Items.Select(i => i.Url));
        Assert.Equal([(2, "Dropped", M3uProblem.BadUrl), (7, "Signed", M3uProblem.Expiring)],
            report.Problems.Select(p => (p.Line, p.Name, p.Reason)));
        Assert.Equal("3 entries · 2 added · 1 broken line skipped · 1 temporary link", IptvFileReport.Summary(report));
    }
}
