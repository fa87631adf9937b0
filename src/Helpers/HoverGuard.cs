using System.Windows;

namespace Renteno.Helpers;

/// <summary>
/// Attached flag read by the card styles' IsMouseOver triggers. WPF re-synthesises
/// position-derived input on layout and media events, so a card can report a hover from a
/// stale cursor position. Setting Stale lets the trigger require it false.
/// </summary>
public static class HoverGuard
{
    public static readonly DependencyProperty StaleProperty =
        DependencyProperty.RegisterAttached("Stale", typeof(bool), typeof(HoverGuard),
            new FrameworkPropertyMetadata(false));

    /// <summary>
    /// Defaults to false, so an element never flagged does not block its hover trigger.
    /// </summary>
    public static bool GetStale(DependencyObject d) => (bool)d.GetValue(StaleProperty);
    public static void SetStale(DependencyObject d, bool value) => d.SetValue(StaleProperty, value);
}
