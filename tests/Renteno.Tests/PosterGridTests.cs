using Renteno.Helpers;
using Xunit;

namespace Renteno.Tests;

public class PosterGridTests
{
    [Fact]
    public void AViewportRealisesItsRowsAndAMarginAndStopsAtThePartlyFilledLastRow()
    {
        // Ten cards of 132 in a width of 400: rows of three, the fourth row holds one card.
        int perRow = PosterGridRows.PerRow(400, 132);
        Assert.Equal(4, PosterGridRows.Rows(10, perRow));
        // At the top, a view one and a half rows high shows rows 0 and 1; row 2 is the margin.
        Assert.Equal((0, 8), PosterGridRows.Shown(0, 150, 100, perRow, 10));
        // Scrolled to the end it shows rows 2 and 3; the margin adds row 1 and stops at the last card.
        Assert.Equal((3, 9), PosterGridRows.Shown(250, 150, 100, perRow, 10));
    }
}
