using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using Renteno.Config;
using Renteno.Helpers;
using Renteno.Iptv;
using Renteno.Network;
using Renteno.Storage;

namespace Renteno.Views;

/// <summary>
/// Categories and channels: the active account's tabs, each tab's categories in their arranged order
/// with a lock, an eye and move up/down buttons as in <see cref="MenuEditorView"/>, and a category's
/// channels as <see cref="ArrangeChannelRow"/> rows on a second level. Every change goes through
/// <see cref="IptvArrangeStore"/>, which the IPTV page paints from.
/// </summary>
public partial class IptvArrangeView : UserControl
{
    private readonly IptvAccount _account;
    private IptvKind _kind;
    /// <summary>Null at the categories level; the category whose channels the second level lists.</summary>
    private readonly IptvCategory? _category;
    private IptvCatalogue? _catalogue;
    /// <summary>The ids the hide all/show all button toggles.</summary>
    private List<string> _ids = [];
    private readonly ObservableCollection<ArrangeChannelRow> _channels = [];
    private readonly Dictionary<string, Button> _buttons = [];

    /// <summary>The categories level, for the active account: the settings row offers it only while one exists.</summary>
    public IptvArrangeView() : this(IptvStore.Account!, IptvKind.Live, null, null)
    {
        EditorPinGrace.Current.Enter(this);
    }

    private IptvArrangeView(IptvAccount account, IptvKind kind, IptvCategory? category, IptvCatalogue? catalogue)
    {
        InitializeComponent();
        _account = account;
        _kind = kind;
        _category = category;
        _catalogue = catalogue;
        TitleLabel.Text = category?.Name ?? ArrangeStrings.Ui.CategoriesAndChannels;
        HintLabel.Text = category is null ? ArrangeStrings.Ui.CategoriesHint : ArrangeStrings.Ui.ChannelsHint;
        AllLabel.Text = ArrangeStrings.Ui.HideAll;
        ResetLabel.Text = Localized.Ui.ResetMenu;
        AutomationProperties.SetName(ResetButton, Localized.Ui.ResetMenu);
        if (category is not null)
        {
            Tabs.Visibility = CategoryScroller.Visibility = Visibility.Collapsed;
            ChannelList.Visibility = Visibility.Visible;
            ChannelList.ItemsSource = _channels;
        }
        // Subscribe on Loaded and refresh at once, so a level shown again after a change elsewhere shows
        // the current arrangement.
        Loaded += (_, _) =>
        {
            IptvArrangeStore.Changed += OnChanged;
            if (_catalogue is null) _ = LoadAsync();
            else OnChanged();
        };
        Unloaded += (_, _) => IptvArrangeStore.Changed -= OnChanged;
    }

    private async Task LoadAsync()
    {
        ShowStatus(Localized.Ui.IptvLoading);
        try
        {
            _catalogue = await IptvRepository.LoadAsync(_account);
        }
        catch (IptvException exception)
        {
            ShowStatus(IptvView.FailureText(exception.Failure));
            return;
        }
        ShowStatus(null);
        Build();
    }

    private void ShowStatus(string? text)
    {
        StatusLabel.Text = text ?? "";
        StatusLabel.Visibility = text == null ? Visibility.Collapsed : Visibility.Visible;
    }

    private void OnChanged()
    {
        // Keep keyboard focus on the same action across rebuilds; a move to either end disables that
        // arrow, so focus lands on the row's other arrow.
        var focused = _buttons.FirstOrDefault(p => p.Value.IsKeyboardFocused).Key;
        Build();
        if (focused is null) return;
        if (_buttons.TryGetValue(focused, out var same) && same.IsEnabled) same.Focus();
        else if (_buttons.TryGetValue(focused.StartsWith("Up_", StringComparison.Ordinal) ? "Down_" + focused[3..] : "Up_" + focused[5..], out var other))
            other.Focus();
    }

    private void Build()
    {
        if (_catalogue is null) return;
        if (_category is null) BuildTabs();
        var section = _catalogue.Section(_kind);
        var tab = IptvArrangeStore.Tab(_account, _kind);
        if (_category is null)
        {
            BuildCategories(section, tab);
            AllLabel.Text = tab.AllCategoriesHidden(_ids) ? ArrangeStrings.Ui.ShowAll : ArrangeStrings.Ui.HideAll;
            ResetButton.IsEnabled = !tab.IsDefaultExceptLocks;
            return;
        }
        var items = IptvArrangement.OrderedItems(section, tab, _category.Id);
        if (_channels.Count == 0)
            foreach (var item in items) _channels.Add(new ArrangeChannelRow(item.Id, item.Name));
        // The rows are moved into the saved order rather than rebuilt, so the list keeps its place.
        for (var i = 0; i < items.Count; i++)
        {
            var at = i;
            while (_channels[at].Id != items[i].Id) at++;
            if (at != i) _channels.Move(at, i);
            _channels[i].Hidden = tab.IsChannelHidden(_category.Id, items[i].Id);
            _channels[i].Place(i, items.Count);
        }
        _ids = items.Select(i => i.Id).ToList();
        AllLabel.Text = tab.AllChannelsHidden(_category.Id, _ids) ? ArrangeStrings.Ui.ShowAll : ArrangeStrings.Ui.HideAll;
        ResetButton.IsEnabled = !tab.ChannelsAreDefault(_category.Id);
    }

    /// <summary>The tabs that hold anything, as IptvView shows them, each named by its count.</summary>
    private void BuildTabs()
    {
        var kinds = new[] { IptvKind.Live, IptvKind.Movie, IptvKind.Series }
            .Where(k => _catalogue!.Section(k).Items.Count > 0).ToList();
        if (kinds.Count > 0 && !kinds.Contains(_kind)) _kind = kinds[0];
        Tabs.Children.Clear();
        foreach (var kind in kinds)
        {
            var count = kind switch
            {
                IptvKind.Live => ArrangeStrings.Ui.ChannelCount,
                IptvKind.Movie => ArrangeStrings.Ui.FilmCount,
                _ => ArrangeStrings.Ui.SeriesCount,
            };
            var pill = new Button
            {
                Style = (Style)FindResource("IptvPill"),
                Content = string.Format(CultureInfo.CurrentCulture, count, _catalogue!.Section(kind).Items.Count),
                Tag = kind == _kind ? "on" : null,
            };
            pill.Click += (_, _) =>
            {
                _kind = kind;
                Build();
            };
            Tabs.Children.Add(pill);
        }
    }

    private void BuildCategories(IptvSection section, IptvTabArrangement tab)
    {
        ItemRows.Children.Clear();
        _buttons.Clear();
        // Every category, hidden and locked ones included, so each can be brought back from here.
        var categories = IptvArrangement.OrderedCategories(section, tab);
        _ids = categories.Select(c => c.Id).ToList();
        for (var i = 0; i < categories.Count; i++)
            AddRow(section, tab, categories[i], i > 0, i < categories.Count - 1);
    }

    private void AddRow(IptvSection section, IptvTabArrangement tab, IptvCategory category, bool canUp, bool canDown)
    {
        if (ItemRows.Children.Count > 0)
            ItemRows.Children.Add(AuraParts.Hairline());
        var (kind, id, hidden, locked) = (_kind, category.Id, tab.Hidden.Contains(category.Id), tab.Locked.Contains(category.Id));
        var grid = new Grid { Height = 64, Margin = new Thickness(10, 0, 10, 0) };
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        var text = AuraParts.LabelStack(category.Name, null, FontWeights.SemiBold);
        text.Opacity = hidden ? MenuEditorView.DimOpacity : 1;
        grid.Children.Add(text);

        var actions = new StackPanel { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Center };
        var lockLabel = locked ? Localized.Ui.Unlock : MenuLockStrings.Ui.Lock;
        var lockBtn = IconButton("Lock_" + id, locked ? AuraIconPaths.Lock : AuraIconPaths.LockOpen, lockLabel, true,
            () => ToggleLock(kind, id, locked), plain: true);
        AutomationProperties.SetItemStatus(lockBtn, locked ? "locked" : "unlocked");
        lockBtn.ToolTip = lockLabel;
        lockBtn.Opacity = locked ? 1 : MenuEditorView.DimOpacity;
        actions.Children.Add(lockBtn);
        var eye = IconButton("Eye_" + id, hidden ? AuraIconPaths.EyeOff : AuraIconPaths.Eye, category.Name, true,
            () => IptvArrangeStore.SetHidden(_account, kind, id, !hidden), plain: true);
        AutomationProperties.SetItemStatus(eye, hidden ? "hidden" : "visible");
        actions.Children.Add(eye);
        actions.Children.Add(IconButton("Up_" + id, AuraIconPaths.ChevronUp, category.Name, canUp,
            () => IptvArrangeStore.MoveCategory(_account, kind, section, id, -1)));
        actions.Children.Add(IconButton("Down_" + id, AuraIconPaths.ChevronDown, category.Name, canDown,
            () => IptvArrangeStore.MoveCategory(_account, kind, section, id, 1)));
        actions.Children.Add(IconButton("Open_" + id, AuraIconPaths.ChevronRight, category.Name, true,
            () => Nav.Push(new IptvArrangeView(_account, kind, category, _catalogue)), plain: true));
        Grid.SetColumn(actions, 1);
        grid.Children.Add(actions);
        ItemRows.Children.Add(grid);
    }

    /// <summary>Locked → the PIN takes the lock off; no PIN set yet → one is set, then the category locks;
    /// otherwise it locks at once.</summary>
    private void ToggleLock(IptvKind kind, string id, bool locked)
    {
        if (locked) AskPin(PinPurpose.Verify, () => IptvArrangeStore.SetLocked(_account, kind, id, false));
        else if (!MenuLock.IsEnabled) AskPin(PinPurpose.SetPin, () => IptvArrangeStore.SetLocked(_account, kind, id, true));
        else IptvArrangeStore.SetLocked(_account, kind, id, true);
    }

    /// <summary>
    /// The PIN pad over the window, as Nav.AskPin lays it, running <paramref name="granted"/> once the pad
    /// succeeds: Nav.AskPin names only menu items, not a category. The PIN this settings trip already proved
    /// stands in for the pad, as it does for the menu's items.
    /// </summary>
    private static void AskPin(PinPurpose purpose, Action granted)
    {
        if (purpose == PinPurpose.Verify && MenuLock.VerifyGranted())
        {
            granted();
            return;
        }
        Action close = () => { };
        close = Nav.Overlay(new PinEntryView(purpose, ok =>
        {
            close();
            if (ok) granted();
        }), sheet: false);
    }

    private Button IconButton(string key, string path, string label, bool enabled, Action onClick, bool plain = false)
    {
        var button = AuraParts.IconButton(path, plain ? 19 : 17, plain ? 2 : 2.4, label, enabled, onClick, plain);
        AutomationProperties.SetAutomationId(button, "Category" + key);
        return _buttons[key] = button;
    }

    private void OnChannelTop(object sender, RoutedEventArgs e) => MoveChannel(sender, 0, toTop: true);
    private void OnChannelUp(object sender, RoutedEventArgs e) => MoveChannel(sender, -1);
    private void OnChannelDown(object sender, RoutedEventArgs e) => MoveChannel(sender, 1);

    private void MoveChannel(object sender, int delta, bool toTop = false) =>
        IptvArrangeStore.MoveChannel(_account, _kind, _catalogue!.Section(_kind), _category!.Id, RowOf(sender).Id, delta, toTop);

    private void OnChannelEye(object sender, RoutedEventArgs e)
    {
        var row = RowOf(sender);
        IptvArrangeStore.SetChannelHidden(_account, _kind, _category!.Id, row.Id, !row.Hidden);
    }

    private static ArrangeChannelRow RowOf(object sender) => (ArrangeChannelRow)((FrameworkElement)sender).Tag;

    private void OnAll(object sender, RoutedEventArgs e)
    {
        if (_category is null) IptvArrangeStore.ToggleAllCategories(_account, _kind, _ids);
        else IptvArrangeStore.ToggleAllChannels(_account, _kind, _category.Id, _ids);
    }

    private void OnReset(object sender, RoutedEventArgs e)
    {
        if (_category is null) IptvArrangeStore.ResetTab(_account, _kind);
        else IptvArrangeStore.ResetChannels(_account, _kind, _category.Id);
    }
}
