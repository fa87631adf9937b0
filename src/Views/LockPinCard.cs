/*
 * Shows a set-PIN row when MenuLock is off, or change and remove rows separated by a hairline when
 * it is on. Each row opens the PIN prompt through Nav.AskPin with its own PinPurpose. The card
 * builds once when constructed and again on every Loaded. While loaded, it rebuilds on each
 * MenuLock.Changed and puts focus back on a row with the same name if one still exists.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Renteno.Config;
using Renteno.Helpers;
using Renteno.Storage;

namespace Renteno.Views;

/// <summary>
/// The menu-lock row as an inline card: a LOCK header, then either "Set PIN"
/// (no pin yet) or "Change PIN" / "Remove PIN", then the explanation.
/// </summary>
public partial class LockPinCard : UserControl
{
    /// <summary>
    /// Maps each row's Name to its button for the current build, so focus can be restored after a
    /// rebuild.
    /// </summary>
    private readonly Dictionary<string, Button> _rows = [];

    public LockPinCard()
    {
        InitializeComponent();
        Header.Text = MenuLockStrings.Ui.LockPin.ToUpper(CultureInfo.CurrentUICulture);
        Hint.Text = MenuLockStrings.Ui.LockPinHint;
        // The subscription is active only while loaded, so building again on Loaded picks up a
        // lock change made while the card was off screen.
        Build();
        Loaded += (_, _) =>
        {
            MenuLock.Changed += OnLockChanged;
            Build();
        };
        Unloaded += (_, _) => MenuLock.Changed -= OnLockChanged;
    }

    private void OnLockChanged()
    {
        // Read before Build, since Build replaces every row button.
        string? focusedName = (Keyboard.FocusedElement as FrameworkElement)?.Name;
        Build();
        // Focus moves only if a row with the same name survives and is visible; after the PIN is
        // removed, LockRemovePinRow no longer exists, so focus is not moved.
        if (focusedName != null && _rows.TryGetValue(focusedName, out Button? row)
            && row.IsVisible)
        {
            row.Focus();
        }
    }

    private void Build()
    {
        Rows.Children.Clear();
        _rows.Clear();
        Strings c = Localized.Ui;

        // Without a PIN only the set row is offered; the early return skips the change and remove
        // rows.
        if (!MenuLock.IsEnabled)
        {
            AddRow("LockSetPinRow", c.SetPin,
                "M8 11a4 4 0 1 0 0 8 4 4 0 0 0 0-8zM10.8 12.2L19 4M16 7l3 3M14 9l2 2",
                false, () => Nav.AskPin(PinPurpose.SetPin));
            return;
        }
        AddRow("LockChangePinRow", c.ChangePin,
            "M8 11a4 4 0 1 0 0 8 4 4 0 0 0 0-8zM10.8 12.2L19 4M16 7l3 3M14 9l2 2",
            false, () => Nav.AskPin(PinPurpose.Change));
        // The only separator in this card, placed between the change and remove rows.
        Rows.Children.Add(AuraParts.Hairline());
        AddRow("LockRemovePinRow", MenuLockStrings.Ui.RemovePin,
            "M6 11h12v9H6zM8.5 11V8a3.5 3.5 0 0 1 6.9-.8", true, () => Nav.AskPin(PinPurpose.Remove));
    }

    private void AddRow(string name, string label, string icon, bool danger,
        System.Action onClick)
    {
        Grid grid = new() { Margin = new Thickness(10, 0, 10, 0) };
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        grid.Children.Add(AuraParts.IconTile(icon));
        StackPanel labels = AuraParts.LabelStack(label, null, FontWeights.Medium, null);
        // Danger rows recolor the label's first child with the DangerText brush, and only when
        // that child is a TextBlock.
        if (danger)
        {
            if (labels.Children[0] is TextBlock labelText)
            {
                labelText.Foreground = (Brush)FindResource("DangerText");
            }
        }
        Grid.SetColumn(labels, 1);
        grid.Children.Add(labels);

        Button button = new()
        {
            Name = name,
            Style = (Style)FindResource("SettingsActionRow"),
            Content = grid,
        };
        AutomationProperties.SetName(button, label);
        button.Click += (_, _) => onClick();
        // Indexer assignment means a repeated name replaces the earlier entry rather than
        // throwing.
        _rows[name] = button;
        Rows.Children.Add(button);
    }
}
