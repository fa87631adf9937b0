using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Renteno.Helpers;

/// <summary>
/// One row of chips that never grows a second one. DropFromEnd makes it keep the FIRST chips
/// and hide the rest. The default trims both ends alike and keeps the middle chips. At least
/// <see cref="MinVisible"/> chips show even on a row too narrow to hold them; the row then
/// simply clips.
/// </summary>
public sealed class OneLineChips : Panel
{
    public bool DropFromEnd { get; set; }
    /// <summary>
    /// With fewer children than this, all show and none are trimmed.
    /// </summary>
    public int MinVisible { get; set; } = 3;

    private int _first, _end;

    protected override Size MeasureOverride(Size available)
    {
        var n = InternalChildren.Count;
        foreach (UIElement c in InternalChildren)
            c.Measure(new Size(double.PositiveInfinity, available.Height));

        (_first, _end) = (0, n);
        if (DropFromEnd)
        {
            while (RowWidth(_first, _end) > available.Width && _end - 1 >= MinVisible)
                _end--;
        }
        else
        {
            // Trims one from each end per step, so the visible count drops by two and can land one
            // under an odd target.
            while (RowWidth(_first, _end) > available.Width && _end - _first - 2 >= MinVisible)
            {
                _first++;
                _end--;
            }
        }

        // Off-screen chips stop taking focus, a visually hidden button that still accepts
        // Tab is a trap. Both trimming modes hide chips, so both set it.
        for (var i = 0; i < n; i++)
            if (InternalChildren[i] is UIElement c)
                KeyboardNavigation.SetIsTabStop(c, i >= _first && i < _end);

        var height = 0d;
        for (var i = _first; i < _end; i++)
            height = Math.Max(height, InternalChildren[i].DesiredSize.Height);
        // Capped at the offered width, so a row forced wider by MinVisible clips instead of
        // pushing its parent.
        return new Size(Math.Min(RowWidth(_first, _end), available.Width), height);
    }

    protected override Size ArrangeOverride(Size finalSize)
    {
        var n = InternalChildren.Count;
        var x = 0d;
        for (var i = 0; i < n; i++)
        {
            var child = InternalChildren[i];
            if (i < _first || i >= _end)
                child.Arrange(new Rect(0, 0, 0, 0));
            else
            {
                child.Arrange(new Rect(x, 0, child.DesiredSize.Width, finalSize.Height));
                x += child.DesiredSize.Width;
            }
        }
        return finalSize;
    }

    private double RowWidth(int first, int end)
    {
        var width = 0d;
        for (var i = first; i < end; i++) width += InternalChildren[i].DesiredSize.Width;
        return width;
    }
}
