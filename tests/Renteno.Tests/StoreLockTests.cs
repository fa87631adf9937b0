using Renteno.Config;
using Renteno.Helpers;
using Renteno.Storage;
using Xunit;

namespace Renteno.Tests;

/// <summary>The menu PIN as the PIN pad and the settings card drive it (Views/PinEntryView.xaml.cs).</summary>
public class StoreLockTests
{
    static void NoLock()
    {
        foreach (var f in new[] { "short_lock.json", "nav_locked.txt", "pin_throttle.txt" })
            File.Delete(Path.Combine(AppConfig.DataDir, f));
    }

    [Fact]
    public void APinLocksAPageUntilItIsGivenAndCanBeChangedAndRemoved()
    {
        NoLock();
        Assert.True(MenuLock.SetPin("1234"));
        // A music item on the ribbon answers to the Music lock, as its id does, not to Movies.
        Assert.True(MenuLock.LockItem(NavDestination.Music));
        Assert.True(MenuLock.Hides(new Renteno.Models.ContentItem { ImdbId = "muAbCdEfGhIjK" }));
        Assert.True(MenuLock.LockItem(NavDestination.Movies));
        Assert.True(MenuLock.IsLocked(NavDestination.Movies));
        Assert.False(MenuLock.IsLocked(NavDestination.Series));

        Assert.True(MenuLock.Unlock("1234"));
        Assert.False(MenuLock.IsLocked(NavDestination.Movies));
        MenuLock.Relock();
        Assert.True(MenuLock.IsLocked(NavDestination.Movies));

        // The Change flow: the current PIN first, then the new one.
        Assert.True(MenuLock.Verify("1234"));
        Assert.True(MenuLock.ChangePin("5678"));
        Assert.True(MenuLock.IsLockedItem(NavDestination.Movies));
        Assert.True(MenuLock.Unlock("5678"));

        Assert.False(MenuLock.Remove("1234"));
        Assert.True(MenuLock.Remove("5678"));
        Assert.False(MenuLock.IsEnabled);
        Assert.False(MenuLock.IsLocked(NavDestination.Movies));
        Assert.False(File.Exists(Path.Combine(AppConfig.DataDir, "short_lock.json")));
    }

    [Fact]
    public void WrongPinsHoldEvenTheRightOneOnceTheThrottleStarts()
    {
        NoLock();
        var trip = new object();
        EditorPinGrace.Current.Enter(trip);
        Assert.True(MenuLock.SetPinAndLock("2468", NavDestination.Short));
        for (var i = 0; i < PinThrottle.FreeAttempts; i++)
        {
            Assert.Equal(0, MenuLock.PinWaitSeconds);
            Assert.False(MenuLock.Unlock("0000"));
        }
        Assert.True(MenuLock.PinWaitSeconds > 0);
        Assert.False(MenuLock.Unlock("2468"));
        Assert.True(MenuLock.IsLocked(NavDestination.Short));

        // The settings trip that set the PIN still knows it, so the lock can go without the pad.
        Assert.True(MenuLock.RemoveGranted());
        Assert.Equal(0, MenuLock.PinWaitSeconds);
        EditorPinGrace.Current.StackChanged([]);
    }
}
