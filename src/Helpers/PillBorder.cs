using System.Windows;
using System.Windows.Controls;

namespace Renteno.Helpers;

/// <summary>
/// A border whose corner radius tracks its own height, so a control reads pill-shaped
/// wherever the caller puts it instead of carrying a number that has to stay in step with
/// the one Height it was written against.
/// </summary>
public sealed class PillBorder : Border
{
    protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
    {
        base.OnRenderSizeChanged(sizeInfo);
        var radius = sizeInfo.NewSize.Height / 2;
        // Assigned only on change, since setting CornerRadius invalidates rendering; a 40 px high
        // border gets radius 20.
        if (CornerRadius.TopLeft != radius) CornerRadius = new CornerRadius(radius);
    }
}
