using Renteno.Playback;
using Xunit;

namespace Renteno.Tests;

public class PlayerRulesTests
{
    [Fact]
    public void SecondClickCountsOnlyInsideTheWindowAndTheDragSlop()
    {
        // As PictureClicks builds it: a 500 ms double-click time and a 4 x 4 drag distance.
        var clicks = new PictureClickCounter(500, 4, 4);
        Assert.False(clicks.Register(1000, 10, 10));
        Assert.True(clicks.Register(1400, 13, 7));      // inside both: a double click
        Assert.False(clicks.Register(1500, 13, 7));     // the pair is used up: a new first click
        Assert.False(clicks.Register(2100, 13, 7));     // 600 ms later: too slow
        Assert.False(clicks.Register(2200, 18, 7));     // 5 px away: a drag, not a second click
        clicks.Reset();
        Assert.False(clicks.Register(2300, 18, 7));     // a reset forgets the first click
        clicks.Reset();
        Assert.False(clicks.Register(int.MaxValue - 100, 0, 0));
        Assert.True(clicks.Register(int.MinValue + 100, 0, 0));   // the tick count wrapped: 201 ms
    }

    [Fact]
    public void MuteUnmuteAndWheelStepsWearTheRightMark()
    {
        // The steps PlayerVolumeControl takes: ToggleMute sets the slider to Toggle's answer, a
        // wheel notch steps the slider by 5 and the move goes through Moved.
        var state = new PlayerMuteLevel(80);
        Assert.Equal(VolumeMark.High, PlayerVolume.Mark(state.Muted, 80));

        double level = state.Toggle(80);
        Assert.Equal(VolumeMark.Off, PlayerVolume.Mark(state.Muted, level));
        level = state.Toggle(level);
        Assert.Equal((80d, VolumeMark.High), (level, PlayerVolume.Mark(state.Muted, level)));

        level = PlayerVolume.Stepped(5, -240 / 120d * 5);    // two notches down from 5 stop at 0
        state.Moved(level);
        Assert.Equal((0d, VolumeMark.Off), (level, PlayerVolume.Mark(state.Muted, level)));
        level = PlayerVolume.Stepped(level, 5);
        state.Moved(level);
        Assert.Equal(VolumeMark.Low, PlayerVolume.Mark(state.Muted, level));
        Assert.Equal(100, PlayerVolume.Stepped(98, 5));
    }

    [Fact]
    public void RestartsOnlyAfterEnoughQuietChecksInARow()
    {
        int calm = 0;
        bool Tick(int stuck, bool visible = false, bool player = false, bool proxy = false)
        {
            calm = QuietRestartRules.NextCalm(calm, QuietRestartRules.Quiet(stuck, visible, player, proxy));
            return QuietRestartRules.Restart(calm);
        }

        for (int i = 1; i < QuietRestartRules.CalmTicks; i++) Assert.False(Tick(1));
        Assert.False(Tick(1, visible: true));           // the window shown starts the count over
        Assert.False(Tick(0));                          // nothing stuck is not quiet
        Assert.False(Tick(2, player: true));
        Assert.False(Tick(2, proxy: true));
        for (int i = 1; i < QuietRestartRules.CalmTicks; i++) Assert.False(Tick(1));
        Assert.True(Tick(1));
    }

    [Fact]
    public void PushEasesFromEndToEndAndInsetsInDevicePixels()
    {
        Assert.Equal(0, VideoPushRules.At(0, 1, 0));
        Assert.InRange(VideoPushRules.At(0, 1, 150), 0.5, 1);   // eased out: past half at half time
        Assert.Equal(0.25, VideoPushRules.At(0.25, 1, 0));      // a reversal starts where it was
        Assert.Equal(0, VideoPushRules.At(1, 0, 300));
        // The aspect panel (380 wide) fully open at 125 % scaling, and half open at 100 %.
        Assert.Equal(475, VideoPushRules.InsetPx(1, 380, 1.25));
        Assert.Equal(190, VideoPushRules.InsetPx(0.5, 380, 1));
        Assert.Equal(0, VideoPushRules.InsetPx(0, 380, 2));
    }

    [Fact]
    public void WatchBeatClockCountsOnlyAdvancingPlayTime()
    {
        var clock = new WatchBeatClock();
        Assert.Null(clock.Sample(true, 0, 10));         // no earlier position yet
        Assert.Null(clock.Sample(false, 10_000, 10));   // not playing
        Assert.Null(clock.Sample(true, 10_000, 10));    // position stood still
        Assert.Null(clock.Sample(true, 5_000, 10));     // went back
        Assert.Equal(0, clock.Accrued);
        Assert.Null(clock.Sample(true, 30_000, 25));    // a late tick is capped at 10 s
        Assert.Equal(10, clock.Accrued);
        long at = 30_000;
        for (int i = 0; i < 4; i++) Assert.Null(clock.Sample(true, at += 10_000, 10));
        Assert.Equal(60, clock.Sample(true, at + 10_000, 10));
        Assert.Equal(0, clock.Accrued);
    }
}
