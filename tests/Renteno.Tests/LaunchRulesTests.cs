/*
 * Checks LaunchRules.Decide, which turns the arguments and whether this is the first instance into
 * an action, and TryClaim, which hands a named mutex only to its first claimant.
 */
using Renteno.Helpers;
using Xunit;

namespace Renteno.Tests;

public class LaunchRulesTests
{
    [Fact]
    public void CacheFlagBuildsTheCacheEvenForASecondInstance()
    {
        // The flag is given in upper case and still wins over the hand-over a second instance
        // would otherwise do.
        Assert.Equal(LaunchAction.BuildPlayerCache, LaunchRules.Decide(["--BUILD-VLC-CACHE"], firstInstance: false));
    }

    [Fact]
    public void FirstInstanceRunsAndALaterOneHandsOver()
    {
        Assert.Equal(LaunchAction.Run, LaunchRules.Decide([LaunchRules.BackgroundFlag], firstInstance: true));
        Assert.Equal(LaunchAction.HandOver, LaunchRules.Decide([], firstInstance: false));
    }

    [Fact]
    public void OnlyTheFirstClaimOfTheMutexIsOwned()
    {
        var name = "Renteno_Test_" + Guid.NewGuid().ToString("N");
        using var first = LaunchRules.TryClaim(name);
        Assert.NotNull(first);
        // A second claim on the held name returns null.
        Assert.Null(LaunchRules.TryClaim(name));
    }
}
