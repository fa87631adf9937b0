using System;
using System.Windows;
using System.Windows.Controls;

namespace Renteno.Helpers;

/// <summary>
/// A horizontal StackPanel that reports its size BOUNDED by the space offered. The panel still
/// measures the whole row, but an unbounded desired width would leak into a ScrollViewer's
/// extent and widen it past the viewport. Bounding it at the constraint keeps the row's true
/// size where there is room for it and lets the extent follow the viewport where there is not.
/// </summary>
public sealed class OverflowRow : StackPanel
{
    /// <summary>
    /// Horizontal by default; it can still be changed after construction.
    /// </summary>
    public OverflowRow() => Orientation = Orientation.Horizontal;

    protected override Size MeasureOverride(Size constraint)
    {
        // The base measures children as a horizontal StackPanel does, unbounded along the row.
        var measured = base.MeasureOverride(constraint);
        // Each extent is capped at the constraint, never above what was offered.
        return new Size(
            Math.Min(measured.Width, constraint.Width),
            Math.Min(measured.Height, constraint.Height));
    }
}
