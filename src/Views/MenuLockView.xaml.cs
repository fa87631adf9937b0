/*
 * Stands in for a locked navigation destination, showing a localized title built from that
 * destination's label. Once loaded, the view focuses its Unlock button, and clicking it asks for
 * the PIN with the Unlock purpose.
 */
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using Renteno.Helpers;

namespace Renteno.Views;

/// <summary>
/// Placeholder shown in place of a locked nav item; Unlock asks for the PIN.
/// </summary>
public partial class MenuLockView : UserControl
{
    public NavDestination Destination { get; }

    public MenuLockView(NavDestination destination)
    {
        InitializeComponent();
        Destination = destination;
        LockedLabel.Text = Renteno.Config.MenuLockStrings.Ui.LockedTitle(NavRailControl.LabelFor(destination));
        UnlockButton.Content = Renteno.Config.Localized.Ui.Unlock;
        AutomationProperties.SetName(UnlockButton, Renteno.Config.Localized.Ui.Unlock);
        // Focus waits for Loaded because the button cannot take keyboard focus until it is in the
        // visual tree.
        Loaded += (_, _) => UnlockButton.Focus();
    }

    private void OnUnlock(object sender, RoutedEventArgs e) => Nav.AskPin(purpose: PinPurpose.Unlock);
}
