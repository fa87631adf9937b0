/*
 * Checks PinThrottle's wait after wrong PINs. The first four failures cost nothing. From the
 * fifth, the wait is 30 s and doubles with each further failure, up to MaxWait. The remaining time
 * is shown in whole seconds, rounded up and capped at 300. The failure count is kept in a file
 * until Clear.
 */
using Renteno.Storage;
using Xunit;

namespace Renteno.Tests;

public class PinThrottleTests
{
    [Fact]
    public void WaitsDoubleAfterTheFreeTriesUpToTheCap()
    {
        Assert.Equal(TimeSpan.Zero, PinThrottle.WaitAfter(4));
        Assert.Equal(TimeSpan.FromSeconds(30), PinThrottle.WaitAfter(5));
        // Eight failures give 30 × 2³ = 240 s. int.MaxValue has to land on the cap instead of
        // overflowing.
        Assert.Equal(TimeSpan.FromSeconds(240), PinThrottle.WaitAfter(8));
        Assert.Equal(PinThrottle.MaxWait, PinThrottle.WaitAfter(int.MaxValue));
    }

    [Fact]
    public void RemainingRoundsUpAndCutsAFarDeadline()
    {
        var now = new DateTime(2026, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        Assert.Equal(1, PinThrottle.Remaining(now.AddMilliseconds(200), now));
        Assert.Equal(0, PinThrottle.Remaining(now.AddSeconds(-1), now));
        Assert.Equal(300, PinThrottle.Remaining(now.AddHours(1), now));
    }

    [Fact]
    public void TheCountSurvivesARestartUntilARightCode()
    {
        var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "pin_throttle.txt");
        var now = DateTime.UtcNow;
        var first = new PinThrottle(path);
        for (var i = 0; i < 4; i++) Assert.Equal(TimeSpan.Zero, first.NoteWrong(now));
        Assert.Equal(TimeSpan.FromSeconds(30), first.NoteWrong(now));

        // A new instance on the same path reads back the count of 5 and the 30 s deadline from the
        // file.
        var restarted = new PinThrottle(path);
        Assert.Equal(5, restarted.Failures);
        Assert.Equal(30, restarted.RemainingSeconds(now));
        restarted.Clear();
        Assert.Equal(0, new PinThrottle(path).Failures);
    }
}
