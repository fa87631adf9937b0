using System.Windows;
using System.Windows.Controls;

namespace Renteno.Helpers;

/// <summary>
/// The panel of a poster grid: cards left to right, wrapping into rows.
/// </summary>
public sealed class VirtualizingPosterGrid : WrapPanel
{
    /// <summary>
    /// Scrolls the enclosing scroller until the card at <paramref name="index"/> is in view; an
    /// index past the cards does nothing.
    /// </summary>
    public void ScrollIndexIntoView(int index)
    {
        if (index < 0 || index >= InternalChildren.Count) return;
        (InternalChildren[index] as FrameworkElement)?.BringIntoView();
    }
}
