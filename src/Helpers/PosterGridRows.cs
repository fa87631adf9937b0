using System;

namespace Renteno.Helpers;

/// <summary>
/// The row arithmetic of <see cref="VirtualizingPosterGrid"/>, as plain logic: cards of one width
/// fill rows of one height, so the cards a viewport shows follow from the offset alone.
/// </summary>
public static class PosterGridRows
{
    /// <summary>
    /// Rows realised above and below the view, so a short scroll finds its cards ready.
    /// </summary>
    public const int Margin = 1;

    /// <summary>
    /// As many whole cards as the width holds, at least one.
    /// </summary>
    public static int PerRow(double width, double itemWidth) => Math.Max(1, (int)(width / itemWidth));

    /// <summary>
    /// The rows the cards take; a partly filled last row counts.
    /// </summary>
    public static int Rows(int count, int perRow) => (count + perRow - 1) / perRow;

    /// <summary>
    /// The first and last index of the cards in the rows a viewport at <paramref name="offset"/>
    /// touches, with <see cref="Margin"/> rows on each side. Before the row height is known, the first
    /// row only. With no cards, last is below first.
    /// </summary>
    public static (int First, int Last) Shown(double offset, double viewport, double rowHeight, int perRow, int count)
    {
        if (rowHeight <= 0) return (0, Math.Min(count, perRow) - 1);
        int top = Math.Max(0, (int)(offset / rowHeight) - Margin);
        int bottom = (int)((offset + viewport) / rowHeight) + Margin;
        return (top * perRow, Math.Min(count, (bottom + 1) * perRow) - 1);
    }

    /// <summary>
    /// The offset nearest to <paramref name="offset"/> at which the band from <paramref name="top"/>,
    /// <paramref name="height"/> high, is in view.
    /// </summary>
    public static double Reveal(double top, double height, double offset, double viewport) =>
        top < offset ? top : top + height > offset + viewport ? top + height - viewport : offset;
}
