using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Input;
using Renteno.Helpers;
using Renteno.Storage;

namespace Renteno.Views;

/// <summary>
/// Edit Menu — a settings page listing every item in nav order. Library and Settings are fixed; each item
/// in between gets a lock toggle, a visibility eye and move up/down buttons. A hidden item dims and its
/// eye flips to closed.
/// </summary>
public partial class MenuEditorView : UserControl
{
    internal const double DimOpacity = 0.4;

    private readonly Dictionary<string, Button> _buttons = [];

    public MenuEditorView()
    {
        InitializeComponent();
        Renteno.Storage.EditorPinGrace.Current.Enter(this);
        TitleLabel.Text = Renteno.Config.Localized.Ui.EditMenu;
        HintLabel.Text = Renteno.Config.Localized.Ui.EditMenuHint;
        ResetLabel.Text = Renteno.Config.Localized.Ui.ResetMenu;
        AutomationProperties.SetName(ResetMenuButton, Renteno.Config.Localized.Ui.ResetMenu);
        Build();
        // Subscribe on Loaded and refresh at once, so a page reloaded after a menu or lock change
        // elsewhere shows the current state.
        Loaded += (_, _) => { Renteno.Storage.NavMenu.Changed += OnMenuChanged; Renteno.Storage.MenuLock.Changed += OnMenuChanged; OnMenuChanged(); };
        // Unsubscribe on Unloaded so the static events stop rebuilding a page that is no longer
        // shown.
        Unloaded += (_, _) => { Renteno.Storage.NavMenu.Changed -= OnMenuChanged; Renteno.Storage.MenuLock.Changed -= OnMenuChanged; };
    }

    private void OnMenuChanged()
    {
        // Capture the focused name before Build, because Build replaces every button and the old
        // focused element leaves the tree.
        var focusedName = (Keyboard.FocusedElement as FrameworkElement)?.Name;
        Build();
        if (string.IsNullOrEmpty(focusedName)) return;
        // Keep keyboard focus on the logical action across rebuilds: the same-named button while it is
        // still enabled.
        if (_buttons.TryGetValue(focusedName, out var same) && same.IsEnabled) { same.Focus(); return; }

        // A move to the top or bottom disables that arrow, so land on the opposite arrow of the same row.
        var swapped = focusedName.StartsWith("MenuUp_", StringComparison.Ordinal)
            ? "MenuDown_" + focusedName["MenuUp_".Length..]
            : focusedName.StartsWith("MenuDown_", StringComparison.Ordinal)
                ? "MenuUp_" + focusedName["MenuDown_".Length..]
                : null;
        if (swapped is not null && _buttons.TryGetValue(swapped, out var sibling) && sibling.IsEnabled)
            sibling.Focus();
    }

    private void Build()
    {
        // Rows are rebuilt from scratch, so the name map is cleared too; stale entries would let
        // focus land on detached buttons.
        ItemRows.Children.Clear();
        _buttons.Clear();
        // Library is fixed-first and Settings fixed-last — pinned rows, no controls. The reorderable
        // group in between takes per-row move up/down buttons.
        AddRow(NavDestination.Library, editable: false);
        // Order holds only the reorderable items; with three items, the first row has no up arrow
        // and the third has no down arrow.
        var order = NavMenu.Order;
        for (var i = 0; i < order.Count; i++)
            AddRow(order[i], editable: true, canUp: i > 0, canDown: i < order.Count - 1);
        AddRow(NavDestination.Settings, editable: false);
        PaintReset();
    }

    /// <summary>Locked item → ask the PIN to unlock it; no PIN set yet → set one and lock the item;
    /// otherwise lock the item directly.</summary>
    private static void ToggleLock(NavDestination kind)
    {
        if (MenuLock.IsLockedItem(kind)) Nav.AskPin(PinPurpose.UnlockItem, target: kind);
        else if (!MenuLock.IsEnabled) Nav.AskPin(PinPurpose.SetAndLock, target: kind);
        else MenuLock.LockItem(kind);
    }

    private void AddRow(NavDestination kind, bool editable, bool canUp = false, bool canDown = false)
    {
        // A hairline separates rows, so none goes before the first row.
        if (ItemRows.Children.Count > 0)
            ItemRows.Children.Add(AuraParts.Hairline());
        var id = NavMenu.IdOf(kind);
        // Fixed rows are never dimmed, whatever IsHidden reports for them.
        var hidden = editable && NavMenu.IsHidden(kind);
        var label = NavRailControl.LabelFor(kind);

        var grid = new Grid { Height = 64, Margin = new Thickness(10, 0, 10, 0) };
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

        var tile = AuraParts.IconTile(NavRailControl.IconFor(kind));
        var note = editable ? null
            : kind == NavDestination.Library ? Renteno.Config.AuraStrings.Ui.MenuFixedFirst
            : Renteno.Config.AuraStrings.Ui.MenuFixedLast;
        var text = AuraParts.LabelStack(label, note, FontWeights.SemiBold, $"MenuLabel_{id}");
        Grid.SetColumn(text, 1);
        // Only the tile and the label dim for a hidden item; the action buttons keep their own
        // opacity.
        tile.Opacity = text.Opacity = hidden ? DimOpacity : 1;
        grid.Children.Add(tile);
        grid.Children.Add(text);

        var actions = new StackPanel { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Center };
        if (editable)
        {
            var locked = MenuLock.IsLockedItem(kind);
            var lockBtn = IconButton($"MenuLock_{id}",
                locked ? "M6 11h12v9H6zM8.5 11V8a3.5 3.5 0 0 1 7 0v3"
                       : "M6 11h12v9H6zM8.5 11V8a3.5 3.5 0 0 1 6.9-.8",
                19, 2, locked ? Renteno.Config.Localized.Ui.Unlock : Renteno.Config.MenuLockStrings.Ui.Lock,
                true, () => ToggleLock(kind), plain: true);
            // Item status tells screen readers the lock state, because the accessible name alone
            // does not change with it.
            AutomationProperties.SetItemStatus(lockBtn, locked ? "locked" : "unlocked");
            lockBtn.ToolTip = locked ? Renteno.Config.Localized.Ui.Unlock : Renteno.Config.MenuLockStrings.Ui.Lock;
            // An unlocked item's lock is dimmed, so at a glance only the locked items stand out.
            lockBtn.Opacity = locked ? 1 : DimOpacity;
            actions.Children.Add(lockBtn);

            // Visibility: the eye flips to closed while the item is hidden.
            var eye = IconButton($"MenuEye_{id}",
                hidden ? "M3 3l18 18M10.6 6.1A9.6 9.6 0 0 1 12 6c6 0 10 6 10 6a17 17 0 0 1-3.2 3.8M6.6 6.6C3.9 8.4 2 12 2 12s4 7 10 7c1.8 0 3.4-.6 4.8-1.4"
                       : "M2 12s4-7 10-7 10 7 10 7-4 7-10 7S2 12 2 12zM12 9a3 3 0 1 0 0 6 3 3 0 0 0 0-6z",
                19, 2, label, true, () => NavMenu.SetHidden(kind, !hidden),
                plain: true);
            AutomationProperties.SetItemStatus(eye, hidden ? "hidden" : "visible");
            actions.Children.Add(eye);
            actions.Children.Add(IconButton($"MenuUp_{id}", "M6 15l6-6 6 6", 17, 2.4, label, canUp, () => NavMenu.Move(kind, -1)));
            actions.Children.Add(IconButton($"MenuDown_{id}", "M6 9l6 6 6-6", 17, 2.4, label, canDown, () => NavMenu.Move(kind, 1)));
        }
        else
        {
            // Fixed rows show a dim, non-interactive lock glyph in place of controls, marking them
            // as not editable.
            var lockIcon = AuraParts.Icon("M6 11h12v9H6zM8.5 11V8a3.5 3.5 0 0 1 7 0v3", 17, 2, "Aura.Ink");
            lockIcon.Opacity = DimOpacity;
            lockIcon.Margin = new Thickness(0, 0, 8, 0);
            actions.Children.Add(lockIcon);
        }
        Grid.SetColumn(actions, 2);
        grid.Children.Add(actions);
        ItemRows.Children.Add(grid);
    }

    private Button IconButton(string name, string path, double size, double stroke, string label, bool enabled,
        Action onClick, bool plain = false)
    {
        var button = AuraParts.IconButton(path, size, stroke, label, enabled, onClick, plain);
        // The name doubles as the key for focus restore, so it must stay unique per row and
        // action.
        button.Name = name;
        // An index assignment replaces any earlier entry with the same name, so a repeated name
        // keeps only the last button.
        _buttons[name] = button;
        return button;
    }

    private void OnReset(object sender, RoutedEventArgs e) => NavMenu.Reset();

    // Reset is only enabled while the order or the visibility differs from the default.
    private void PaintReset()
    {
        // Reset is enabled if the order differs from the default or any default item is hidden,
        // which covers both kinds of edit.
        var changed = !NavMenu.Order.SequenceEqual(NavMenu.Default) || NavMenu.Default.Any(NavMenu.IsHidden);
        ResetMenuButton.IsEnabled = changed;
    }
}
