using Renteno.Storage;
using Xunit;

namespace Renteno.Tests;

/// <summary>Whether the shell's PIN pad is needed: the settings trip's grace, as Nav.AskPin asks it.</summary>
public class ShellPinGraceTests
{
    [Fact]
    public void OnlyAProvenPinInsideAnOpenTripSkipsTheCurrentPin()
    {
        var grace = new PinGrace();
        var editor = new object();
        grace.Remember();                         // no trip open: the proof is dropped
        grace.Enter(editor);
        Assert.Equal(PinGraceAnswer.Ask, grace.Answer(asksCurrentPin: true, thenNewPin: false));

        grace.Remember();
        Assert.Equal(PinGraceAnswer.Granted, grace.Answer(asksCurrentPin: true, thenNewPin: false));
        Assert.Equal(PinGraceAnswer.SkipToNewPin, grace.Answer(asksCurrentPin: true, thenNewPin: true));
        Assert.Equal(PinGraceAnswer.Ask, grace.Answer(asksCurrentPin: false, thenNewPin: true));

        grace.Enter(editor);                      // the same page shown again keeps its proof
        Assert.True(grace.Grants);
        grace.Enter(new object());                // another page starts without it
        Assert.False(grace.Grants);
    }

    [Fact]
    public void TheGraceClosesOnceItsPageLeavesTheBackStack()
    {
        var grace = new PinGrace();
        var settings = new object();
        var editor = new object();
        grace.Enter(editor);
        grace.Remember();

        grace.StackChanged([settings, editor, new object()]);
        Assert.True(grace.Grants);
        grace.StackChanged([settings]);
        Assert.Equal(PinGraceAnswer.Ask, grace.Answer(asksCurrentPin: true, thenNewPin: false));
        grace.Enter(editor);                      // back in with the same page: the PIN is asked again
        Assert.False(grace.Grants);
    }
}
