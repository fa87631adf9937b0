/*
 * Shows either a start-page chooser or a library-section order editor in one control, picked by
 * the mode passed to the constructor. Build clears the rows and the name-to-button map, then fills
 * ItemRows through AddChoice or AddOrderRow, and AddHairline puts a separator between rows. A
 * start-page row writes NavMenu.StartPage and navigates back. An order row calls
 * LibraryOrder.ToggleHidden or LibraryOrder.Move. While loaded, the view listens to
 * LibraryOrder.Changed, rebuilds every row on each change and restores keyboard focus by button
 * name.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Input;
using Renteno.Config;
using Renteno.Helpers;
using Renteno.Storage;

namespace Renteno.Views;

public partial class LibrarySettingsView : UserControl
{
    /// <summary>
    /// Chosen once in the constructor; it decides which rows Build creates and whether
    /// OnOrderChanged does anything.
    /// </summary>
    public enum Mode { StartPage, LibraryOrder }

    private readonly Mode _mode;
    /// <summary>
    /// Holds only the order-row icon buttons made by IconButton, keyed by their Name; start-page
    /// rows are not recorded here.
    /// </summary>
    private readonly Dictionary<string, Button> _buttons = [];

    public LibrarySettingsView(Mode mode)
    {
        InitializeComponent();
        _mode = mode;

        Strings c = Localized.Ui;
        TitleLabel.Text = mode == Mode.StartPage ? c.SettingsStartPage : c.SettingsLibraryOrder;
        HintLabel.Text = mode == Mode.StartPage ? c.StartPageAutoHint : c.SettingsLibraryOrderHint;
        ResetLabel.Text = c.ResetMenu;
        AutomationProperties.SetName(ResetButton, c.ResetMenu);
        // Reset appears only in library order mode; in start page mode it is collapsed, not just
        // disabled.
        ResetButton.Visibility = mode == Mode.LibraryOrder ? Visibility.Visible : Visibility.Collapsed;

        Build();
        // Pairing the subscription with Loaded and Unloaded means order changes reach this view
        // only while it is in the visual tree.
        Loaded += (_, _) => LibraryOrder.Changed += OnOrderChanged;
        Unloaded += (_, _) => LibraryOrder.Changed -= OnOrderChanged;
    }

    // --- Building ---

    private void Build()
    {
        // Clearing both first makes Build repeatable, so _buttons never keeps buttons from an
        // earlier build.
        ItemRows.Children.Clear();
        _buttons.Clear();
        if (_mode == Mode.StartPage) BuildStartPage();
        else BuildLibraryOrder();
    }

    // --- Start page ---

    private void BuildStartPage()
    {
        NavDestination? chosen = NavMenu.ChosenStart;
        // The auto row counts as chosen when ChosenStart is null, and picking it sets StartPage
        // back to null.
        AddChoice("auto", Localized.Ui.StartPageAuto,
            "M4 11l8-7 8 7v9H4z", chosen == null,
            () => NavMenu.StartPage = null);
        foreach (NavDestination d in NavMenu.StartChoices)
        {
            NavDestination captured = d;
            AddChoice(NavMenu.IdOf(d), NavRailControl.LabelFor(d), NavRailControl.IconFor(d), chosen == d,
                () => NavMenu.StartPage = NavMenu.IdOf(captured));
        }
    }

    private void AddHairline()
    {
        // An empty panel gets no separator, so separators fall only between rows.
        if (ItemRows.Children.Count == 0) return;
        ItemRows.Children.Add(AuraParts.Hairline());
    }

    private void AddChoice(string id, string label, string icon, bool isChosen, Action choose)
    {
        AddHairline();
        // Columns are icon, label taking the leftover width, and a check disc that only the chosen
        // row gets.
        Grid content = new() { Margin = new Thickness(10, 0, 10, 0) };
        content.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        content.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        content.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        content.Children.Add(AuraParts.IconTile(icon));
        StackPanel labels = AuraParts.LabelStack(label, null, FontWeights.SemiBold, null);
        Grid.SetColumn(labels, 1);
        content.Children.Add(labels);
        if (isChosen)
        {
            var disc = AuraParts.CheckDisc();
            Grid.SetColumn(disc, 2);
            content.Children.Add(disc);
        }

        Button button = new()
        {
            Name = "StartPage_" + id,
            Style = (Style)FindResource("SettingsActionRowTwoLine"),
            Content = content
        };
        AutomationProperties.SetName(button, label);
        // Lets UI automation tell the chosen row apart; other rows get an empty status.
        AutomationProperties.SetItemStatus(button, isChosen ? "selected" : "");
        // Picking applies the choice and then leaves the page at once, so this list is never
        // rebuilt to show the new check.
        button.Click += (_, _) =>
        {
            choose();
            Nav.Back();
        };
        ItemRows.Children.Add(button);
    }

    // --- Library order ---

    private void BuildLibraryOrder()
    {
        IReadOnlyList<LibrarySection> order = LibraryOrder.Order;
        for (int i = 0; i < order.Count; i++)
        {
            // The first row cannot move up and the last cannot move down; with three sections, row
            // 0 has only Down, row 2 only Up, and row 1 both.
            AddOrderRow(order[i], i > 0, i < order.Count - 1);
        }
        // Reset is greyed out while the order already equals the default.
        ResetButton.IsEnabled = !LibraryOrder.IsDefault;
    }

    /// <summary>
    /// The discard arm covers every section not listed, so FavChannels and any unlisted value get
    /// the channels label.
    /// </summary>
    internal static string SectionLabel(LibrarySection s) => s switch
    {
        LibrarySection.Continue => Localized.Ui.SectionContinue,
        LibrarySection.FavMovies => Localized.Ui.FavoriteMovies,
        LibrarySection.FavSeries => Localized.Ui.FavoriteSeries,
        LibrarySection.FavAnime => Localized.Ui.FavoriteAnime,
        LibrarySection.FavShort => Localized.Ui.FavoriteShort,
        LibrarySection.FavPeople => FavPeopleTagStrings.Ui.FavoriteActors,
        _ => Localized.Ui.FavoriteChannels,
    };

    /// <summary>
    /// Continue and FavChannels have their own icons; every other section shares the default path.
    /// </summary>
    private static string SectionIcon(LibrarySection s) => s switch
    {
        LibrarySection.Continue => "M8 5.3v13.4a1.3 1.3 0 0 0 2 1.1l10.6-6.7a1.3 1.3 0 0 0 0-2.2L10 4.2a1.3 1.3 0 0 0-2 1.1z",
        LibrarySection.FavChannels => "M12 8.4a1.6 1.6 0 1 0 0 3.2 1.6 1.6 0 0 0 0-3.2zM8.2 6.2a5.4 5.4 0 0 0 0 7.6M15.8 6.2a5.4 5.4 0 0 1 0 7.6M5.4 3.4a9.4 9.4 0 0 0 0 13.2M18.6 3.4a9.4 9.4 0 0 1 0 13.2M12 13v7.5M9.5 20.5h5",
        _ => "M12 20.5c-.3 0-.6-.1-.8-.3C7.6 17.3 3.5 14 3.5 9.4 3.5 6.6 5.6 4.5 8.2 4.5c1.6 0 2.9.8 3.8 2 .9-1.2 2.2-2 3.8-2 2.6 0 4.7 2.1 4.7 4.9 0 4.6-4.1 7.9-7.7 10.8-.2.2-.5.3-.8.3z",
    };

    private void AddOrderRow(LibrarySection section, bool canUp, bool canDown)
    {
        AddHairline();
        // The key becomes the suffix of the OrderLabel_, OrderEye_, OrderUp_ and OrderDown_ names
        // that OnOrderChanged matches to restore focus.
        string key = LibraryOrderRules.KeyOf(section);
        string displayed = SectionLabel(section);

        Grid grid = new() { Height = 64, Margin = new Thickness(10, 0, 10, 0) };
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        grid.Children.Add(AuraParts.IconTile(SectionIcon(section)));
        StackPanel labels = AuraParts.LabelStack(displayed, null, FontWeights.SemiBold, "OrderLabel_" + key);
        Grid.SetColumn(labels, 1);
        grid.Children.Add(labels);

        // Hidden sections stay in the list; their icon tile (child 0) and label fade to 0.4
        // opacity.
        bool hidden = LibraryOrder.IsHidden(section);
        ((UIElement)grid.Children[0]).Opacity = labels.Opacity = hidden ? 0.4 : 1;

        StackPanel arrows = new() { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Center };
        // The eye button is always enabled so a hidden section can be shown again; its icon and
        // item status follow the hidden state, and it uses size 19 and stroke 2 instead of the
        // arrow defaults.
        Button eye = IconButton("OrderEye_" + key,
            hidden ? "M3 3l18 18M10.6 6.1A9.6 9.6 0 0 1 12 6c6 0 10 6 10 6a17 17 0 0 1-3.2 3.8M6.6 6.6C3.9 8.4 2 12 2 12s4 7 10 7c1.8 0 3.4-.6 4.8-1.4"
                   : "M2 12s4-7 10-7 10 7 10 7-4 7-10 7S2 12 2 12zM12 9a3 3 0 1 0 0 6 3 3 0 0 0 0-6z",
            displayed, true, () => LibraryOrder.ToggleHidden(section),
            19, 2, plain: true);
        AutomationProperties.SetItemStatus(eye, hidden ? "hidden" : "visible");
        arrows.Children.Add(eye);
        // Passing -1 moves the section one place toward the front, and 1 moves it one place toward
        // the back.
        arrows.Children.Add(IconButton("OrderUp_" + key, "M6 15l6-6 6 6", displayed, canUp, () => LibraryOrder.Move(section, -1)));
        arrows.Children.Add(IconButton("OrderDown_" + key, "M6 9l6 6 6-6", displayed, canDown, () => LibraryOrder.Move(section, 1)));
        Grid.SetColumn(arrows, 2);
        grid.Children.Add(arrows);
        ItemRows.Children.Add(grid);
    }

    /// <summary>
    /// Wraps AuraParts.IconButton and gives the button a stable Name, recording it in _buttons so a
    /// rebuild can find its counterpart.
    /// </summary>
    private Button IconButton(string name, string path, string label, bool enabled, Action onClick,
        double size = 17, double stroke = 2.4, bool plain = false)
    {
        Button button = AuraParts.IconButton(path, size, stroke, label, enabled, onClick, plain);
        button.Name = name;
        // Assigning through the indexer overwrites an entry with the same name instead of
        // throwing.
        _buttons[name] = button;
        return button;
    }

    private void OnOrderChanged()
    {
        // The start page list does not depend on the library order, so it ignores these changes.
        if (_mode != Mode.LibraryOrder)
        {
            return;
        }

        // Read before Build, because Build throws away the focused button along with every other
        // row.
        string? focusedName = (Keyboard.FocusedElement as FrameworkElement)?.Name;
        Build();
        if (string.IsNullOrEmpty(focusedName))
        {
            return;
        }

        // Pressing Up several times keeps focus on the same section's Up button, since the rebuilt
        // button has the same name.
        if (_buttons.TryGetValue(focusedName, out Button? same) && same.IsEnabled)
        {
            same.Focus();
            return;
        }

        // When the matching button is disabled, focus moves to the other arrow of the same
        // section; moving the second section up makes it first, so its Up is disabled and
        // OrderDown_ with its key takes focus.
        string? opposite = focusedName.StartsWith("OrderUp_", System.StringComparison.Ordinal)
            ? "OrderDown_" + focusedName["OrderUp_".Length..]
            : focusedName.StartsWith("OrderDown_", System.StringComparison.Ordinal)
                ? "OrderUp_" + focusedName["OrderDown_".Length..]
                : null;
        if (opposite != null && _buttons.TryGetValue(opposite, out Button? other) && other.IsEnabled)
        {
            other.Focus();
        }
    }

    /// <summary>
    /// Does not rebuild the rows itself; the list refreshes only through OnOrderChanged.
    /// </summary>
    private void OnReset(object sender, RoutedEventArgs e) => LibraryOrder.Reset();
}
