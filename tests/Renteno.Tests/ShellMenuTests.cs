using Renteno.Storage;
using Xunit;
using D = Renteno.Helpers.NavDestination;

namespace Renteno.Tests;

/// <summary>What the main window opens on, what its rail shows, and when a page shows its lock screen.</summary>
public class ShellMenuTests
{
    [Fact]
    public void TheStartIsTheChoiceWhilePageShowsElseTheFirstOpenPage()
    {
        NavMenu.Reset();
        NavMenu.StartPage = null;
        Assert.Null(NavMenu.ChosenStart);
        Assert.Equal(D.Movies, NavMenu.FirstOpening); // Search leads the rail but is passed over

        NavMenu.StartPage = "series";
        Assert.Equal(D.Series, NavMenu.ChosenStart);
        NavMenu.SetHidden(D.Series, true);                      // hiding the page turns the choice off
        Assert.Null(NavMenu.ChosenStart);
        NavMenu.StartPage = "library";
        Assert.Equal(D.Library, NavMenu.ChosenStart);

        foreach (var d in NavMenu.Default.Where(d => d != D.Search)) NavMenu.SetHidden(d, true);
        Assert.Equal(D.Search, NavMenu.FirstOpening);           // Search only when nothing else shows
        NavMenu.StartPage = null;
        NavMenu.Reset();
    }

    [Fact]
    public void TheRailRunsLibraryFirstAndSettingsLastWithoutHiddenPages()
    {
        NavMenu.Reset();
        Assert.Equal([D.Library, D.Search, D.Movies, D.Series, D.Anime, D.Short, D.Music, D.Iptv, D.Settings], NavMenu.Rail());
        Assert.True(NavMenu.Move(D.Iptv, -6));
        NavMenu.SetHidden(D.Music, true);
        Assert.Equal([D.Library, D.Iptv, D.Search, D.Movies, D.Series, D.Anime, D.Short, D.Settings], NavMenu.Rail());
        Assert.Contains(D.Music, NavMenu.Rail(keep: D.Music));    // the page on screen stays while hidden
        NavMenu.Reset();
    }

    [Fact]
    public void ALockedPageKeepsItsRailPlaceAndOpensOnThePinOrTheTripsGrace()
    {
        NavMenu.Reset();
        EditorPinGrace.Current.StackChanged([]);              // no settings trip open
        Assert.True(MenuLock.SetPinAndLock("2468", D.Movies));
        try
        {
            Assert.Contains(D.Movies, NavMenu.Rail());
            Assert.Equal(D.Series, NavMenu.FirstOpening);

            Assert.False(MenuLock.UnlockGranted());           // outside a trip the pad is needed

            var editor = new object();
            EditorPinGrace.Current.Enter(editor);
            Assert.True(MenuLock.Verify("2468"));
            MenuLock.RelockSession();
            Assert.True(MenuLock.UnlockGranted());            // the proven PIN stands in for the pad
            Assert.False(MenuLock.IsLocked(D.Movies));

            EditorPinGrace.Current.StackChanged([]);          // the editor left the stack
            MenuLock.Relock();
            Assert.True(MenuLock.IsLocked(D.Movies));
            Assert.False(MenuLock.UnlockGranted());
        }
        finally
        {
            MenuLock.Remove("2468");
        }
    }
}
