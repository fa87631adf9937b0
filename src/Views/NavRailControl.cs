/*
 * Builds the main window's navigation rail on demand. Show clears the panel, then adds one button
 * per destination in the order given, each with the destination's icon and label. The open
 * destination is bold and uses the primary ink resource. LabelFor and IconFor map a destination to
 * its text and icon path. A click raises Chosen with that destination but does not move the bold
 * mark, so marking a new one takes another Show call.
 */
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using Renteno.Config;
using Renteno.Helpers;

namespace Renteno.Views;

/// <summary>
/// The main window's rail: one labelled button per destination, the open one in bold. Also the one
/// place a destination's label and icon come from.
/// </summary>
public sealed class NavRailControl : StackPanel
{
    /// <summary>Raised when a destination's button is clicked.</summary>
    public event Action<NavDestination>? Chosen;

    /// <summary>
    /// Any destination without its own arm falls to the discard and gets the Settings label;
    /// IconFor below does the same with the Settings icon.
    /// </summary>
    public static string LabelFor(NavDestination d) => d switch
    {
        NavDestination.Movies => NavStrings.Ui.Movies,
        NavDestination.Series => NavStrings.Ui.Series,
        NavDestination.Anime => NavStrings.Ui.Anime,
        NavDestination.Short => NavStrings.Ui.Short,
        NavDestination.Iptv => NavStrings.Ui.Iptv,
        NavDestination.Music => MusicStrings.Ui.Music,
        NavDestination.Search => NavStrings.Ui.Search,
        NavDestination.Library => NavStrings.Ui.Library,
        _ => NavStrings.Ui.Settings,
    };

    public static string IconFor(NavDestination d) => d switch
    {
        NavDestination.Movies => AuraIconPaths.Film,
        NavDestination.Series => AuraIconPaths.Series,
        NavDestination.Anime => AuraIconPaths.Anime,
        NavDestination.Short => AuraIconPaths.Short,
        NavDestination.Iptv => AuraIconPaths.Iptv,
        NavDestination.Music => AuraIconPaths.MusicNav,
        NavDestination.Search => AuraIconPaths.Search,
        NavDestination.Library => AuraIconPaths.Library,
        _ => AuraIconPaths.Settings,
    };

    public NavRailControl() => Margin = AuraLayout.RailPadding;

    /// <summary>Redraws the rail with <paramref name="items"/> in order, <paramref name="open"/> marked.</summary>
    public void Show(IEnumerable<NavDestination> items, NavDestination open)
    {
        // Each call rebuilds from nothing, so the old buttons and their Click handlers are dropped
        // rather than added to.
        Children.Clear();
        foreach (var d in items)
        {
            var row = new StackPanel { Orientation = Orientation.Horizontal };
            row.Children.Add(AuraParts.Icon(IconFor(d), AuraLayout.RailIcon, AuraIconFamily.Stroke));
            var label = new TextBlock
            {
                Text = LabelFor(d), Margin = new Thickness(12, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center,
                FontWeight = d == open ? FontWeights.Bold : FontWeights.Normal,
            };
            // A resource reference rather than a fixed brush, so the colour follows later changes
            // to the Aura.Ink resources.
            label.SetResourceReference(TextBlock.ForegroundProperty, d == open ? "Aura.Ink" : "Aura.Ink2");
            row.Children.Add(label);
            var button = new Button { Content = row, Margin = new Thickness(0, 0, 0, 4) };
            button.SetResourceReference(StyleProperty, "SettingsActionRow");
            // The button's content is a panel, not text, so the screen reader name is set from the
            // label.
            AutomationProperties.SetName(button, LabelFor(d));
            // Each loop pass has its own d, so every button reports its own destination.
            button.Click += (_, _) => Chosen?.Invoke(d);
            Children.Add(button);
        }
    }
}
