/*
 * Checks that the menu, Library and startup-channel stores write their state to files in the data
 * directory, and that reading those files back through each store's own parsing rules gives the
 * same state. The stores are static, so each test resets or clears first, then changes the store,
 * compares it against the disk, and restores the defaults. OnDisk returns null for a missing file,
 * which lets a test check that a reset removed it.
 */
using Renteno.Config;
using Renteno.Helpers;
using Renteno.Storage;
using Xunit;

namespace Renteno.Tests;

/// <summary>The menu, Library and startup-channel settings as their settings pages change them.</summary>
public class StoreListTests
{
    static string OnDisk(string file) =>
        File.Exists(Path.Combine(AppConfig.DataDir, file)) ? File.ReadAllText(Path.Combine(AppConfig.DataDir, file)) : null!;

    [Fact]
    public void TheMenuOrderHiddenPagesAndStartPageSurviveAReload()
    {
        NavMenu.Reset();
        // This clears any start page left over from an earlier run so ChosenStart reflects only
        // this test.
        NavMenu.StartPage = null;
        // A move of six up is expected to bring Iptv to the top, so a further step up is refused.
        Assert.True(NavMenu.Move(NavDestination.Iptv, -6));
        Assert.False(NavMenu.Move(NavDestination.Iptv, -1));
        NavMenu.SetHidden(NavDestination.Anime, true);
        NavMenu.StartPage = NavMenu.IdOf(NavDestination.Iptv);

        // What a fresh launch reads: the files, through the store's own rules.
        Assert.Equal(NavMenu.Order, NavMenu.Sanitize(OnDisk("nav_order.txt").Split(',')));
        Assert.Equal(NavDestination.Iptv, NavMenu.Order[0]);
        Assert.Equal("anime", OnDisk("nav_hidden.txt"));
        Assert.Equal(NavDestination.Iptv, NavMenu.ChosenStart);

        NavMenu.Reset();
        Assert.Equal(NavMenu.Default, NavMenu.Order);
        Assert.Null(OnDisk("nav_order.txt"));
        NavMenu.StartPage = null;
    }

    [Fact]
    public void TheLibraryOrderAndHiddenFoldersSurviveAReload()
    {
        LibraryOrder.Reset();
        // FavPeople is expected to start last, so one step up leaves it second from the end.
        LibraryOrder.Move(LibrarySection.FavPeople, -1);
        LibraryOrder.ToggleHidden(LibrarySection.FavAnime);
        LibraryOrder.ToggleHidden(LibrarySection.Continue);

        Assert.Equal(LibraryOrder.Order, LibraryOrderRules.FromKeys(OnDisk("library_order.txt")));
        Assert.Equal(LibrarySection.FavPeople, LibraryOrder.Order[^2]);
        // FavAnime was hidden first, yet the file lists continue first, so the written order
        // doesn't follow the toggles.
        Assert.Equal("continue,favanime", OnDisk("library_hidden.txt"));
        Assert.Equal(LibraryOrder.Hidden, LibraryOrderRules.HiddenFromKeys(OnDisk("library_hidden.txt")));

        LibraryOrder.ToggleHidden(LibrarySection.FavAnime);
        LibraryOrder.ToggleHidden(LibrarySection.Continue);
        // Unhiding everything leaves an empty file, while Reset removes the order file.
        Assert.Equal("", OnDisk("library_hidden.txt"));
        Assert.Empty(LibraryOrderRules.HiddenFromKeys(OnDisk("library_hidden.txt")));

        LibraryOrder.Reset();
        Assert.True(LibraryOrder.IsDefault);
        Assert.Null(OnDisk("library_order.txt"));
    }

    [Fact]
    public void TheStartupChannelIsKeptUntilItsAccountGoes()
    {
        var channel = new StartupChannel("acc1", "42", "News");
        StartupChannelStore.Set(channel);
        Assert.Equal(channel, StartupChannelRules.Parse(OnDisk("startup_channel.json")));

        // Forgetting another account keeps the channel.
        StartupChannelStore.ForgetAccount("acc2");
        Assert.Equal(channel, StartupChannelStore.Current);
        StartupChannelStore.ForgetAccount("acc1");
        Assert.Null(StartupChannelStore.Current);
        Assert.Null(OnDisk("startup_channel.json"));
    }
}
