/*
 * Shows one toggle row for whether the player remembers the last aspect. A click flips
 * PlayerMemory.RememberAspect, then Paint rebuilds the row from the stored value and adds the
 * check disc while it is on. The constructor calls Paint once before assembling the content, so
 * _aspect must be created first.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using Renteno.Config;
using Renteno.Helpers;
using Renteno.Storage;

namespace Renteno.Views;

/// <summary>
/// The player group as an inline card: a PLAYER header, then the one switch, "remember last
/// aspect", checked while on.
/// </summary>
public class PlayerPrefCard : UserControl
{
    private readonly Button _aspect;

    public PlayerPrefCard()
    {
        PlayerPrefStrings s = PlayerPrefStrings.Ui;
        // The control is not yet in a tree here, so the style must be found in application
        // resources, or FindResource throws.
        _aspect = new Button { Style = (Style)FindResource("SettingsActionRow") };
        AutomationProperties.SetName(_aspect, s.RememberAspect);
        _aspect.Click += (_, _) =>
        {
            // Paint reads the value back from PlayerMemory, so the row shows what was stored.
            PlayerMemory.RememberAspect = !PlayerMemory.RememberAspect;
            Paint();
        };
        Paint();
        Content = new StackPanel
        {
            Children =
            {
                new TextBlock { Text = s.Player.ToUpper(CultureInfo.CurrentUICulture), Margin = new Thickness(0, 16, 0, 8) },
                _aspect,
            },
        };
    }

    /// <summary>The switch's label, with the check disc while remembering is on.</summary>
    private void Paint()
    {
        bool on = PlayerMemory.RememberAspect;
        Grid grid = new() { Margin = new Thickness(10, 0, 10, 0) };
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        grid.Children.Add(AuraParts.LabelStack(PlayerPrefStrings.Ui.RememberAspect, null, FontWeights.Medium));
        if (on)
        {
            Border disc = AuraParts.CheckDisc();
            Grid.SetColumn(disc, 1);
            grid.Children.Add(disc);
        }
        _aspect.Content = grid;
        // The check disc is visual only, so item status carries on or off for screen readers.
        AutomationProperties.SetItemStatus(_aspect, on ? "on" : "off");
    }
}
