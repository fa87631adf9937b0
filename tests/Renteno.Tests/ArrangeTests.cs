using Renteno.Iptv;
using Renteno.Network;
using Renteno.Storage;
using Xunit;

namespace Renteno.Tests;

/// <summary>
/// The "Categories and channels" screen (IptvArrangeView): its calls on IptvArrangeStore, and the live tab
/// as IptvView then arranges it through IptvArrangedMemo.
/// </summary>
public class ArrangeTests
{
    [Fact]
    public async Task TheScreensChangesReachTheIptvPageAndALockedCategoryReturnsOnceUnlocked()
    {
        var account = new M3uFileAccount(null, "arrange.m3u", """
            #EXTM3U
            #EXTINF:-1 group-title="News",News One
            http://127.0.0.1/live/1.ts
            #EXTINF:-1 group-title="News",News Two
            http://127.0.0.1/live/2.ts
            #EXTINF:-1 group-title="News",News Three
            http://127.0.0.1/live/3.ts
            #EXTINF:-1 group-title="Sport",Sport
            http://127.0.0.1/live/4.ts
            #EXTINF:-1 group-title="Kids",Kids
            http://127.0.0.1/live/5.ts
            #EXTINF:-1 group-title="Late",Late
            http://127.0.0.1/live/6.ts
            """);
        var catalogue = await IptvRepository.LoadAsync(account, reload: true);
        var live = catalogue.Live;
        string Id(string name) => live.Items.Single(i => i.Name == name).Id;
        // The inputs IptvView.InputsFor builds for the live tab, read afresh on every repaint.
        var memo = new IptvArrangedMemo();
        IptvSection Shown() => memo.Get(new IptvArrangedMemo.Inputs(IptvIds.CatalogueKey(account), catalogue,
            IptvKind.Live, IptvArrangeStore.Tab(account, IptvKind.Live), IptvArrangeStore.LocksOpen, [], "All", "Favs"));
        // With no PIN yet, the first lock sets one.
        Assert.True(MenuLock.SetPin("2468"));
        try
        {
            // Sport's up arrow, Kids' eye, Late's lock; inside News, Three to the top and Two's eye.
            IptvArrangeStore.MoveCategory(account, IptvKind.Live, live, "Sport", -1);
            IptvArrangeStore.SetHidden(account, IptvKind.Live, "Kids", true);
            IptvArrangeStore.SetLocked(account, IptvKind.Live, "Late", true);
            IptvArrangeStore.MoveChannel(account, IptvKind.Live, live, "News", Id("News Three"), 0, toTop: true);
            IptvArrangeStore.SetChannelHidden(account, IptvKind.Live, "News", Id("News Two"), true);

            Assert.Equal([IptvSection.AllId, "Sport", "News"], Shown().Categories.Select(c => c.Id));
            Assert.Equal(["News Three", "News One"], Shown().ItemsOf("News").Select(i => i.Name));
            // The screen still lists what the page leaves out, so it can be shown or unlocked again.
            Assert.Equal(["Sport", "News", "Kids", "Late"],
                IptvArrangement.OrderedCategories(live, IptvArrangeStore.Tab(account, IptvKind.Live)).Select(c => c.Id));

            // Unlocking: the PIN, then the lock comes off.
            Assert.True(MenuLock.Verify("2468"));
            IptvArrangeStore.SetLocked(account, IptvKind.Live, "Late", false);
            Assert.Equal([IptvSection.AllId, "Sport", "News", "Late"], Shown().Categories.Select(c => c.Id));
        }
        finally
        {
            MenuLock.Remove("2468");
            IptvArrangeStore.Delete(account);
        }
    }
}
