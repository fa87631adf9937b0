using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using Renteno.Config;
using Renteno.Helpers;
using Renteno.Iptv;
using Renteno.Network;
using Renteno.Storage;

namespace Renteno.Views;

// The channel the app opens onto. Three levels, because an account can hold
// hundreds of channels and a flat list of every one of them would be unusable:
//     the device's playlists -> one playlist's groups -> one group's channels
// Picking a channel closes the whole stack; the choice is stored as data, so it
// takes effect on the next start and nothing is switched out from under the user.
public sealed class StartupChannelRow(IptvItem item, bool chosen)
{
    /// <summary>
    /// One channel row in the virtualized list; Tag carries the row back to the click handler.
    /// </summary>
    public IptvItem Item { get; } = item;
    public bool Chosen { get; } = chosen;
    public string Name => Item.Name;
    public string AutomationId => "StartupChannel_" + Item.Id;
    // "chosen" marks the saved favourite; empty, not "none", elsewhere.
    public string Status => Chosen ? "chosen" : "";
    public Visibility CheckVisibility => Chosen ? Visibility.Visible : Visibility.Collapsed;
}

public partial class StartupChannelView : UserControl
{
    // Null at the account level: this same class serves accounts and the groups
    // inside one.
    private readonly IptvAccount? _account;
    private readonly string? _categoryId;
    /// <summary>
    /// How many views this one sits below the picker root; a channel click pops this many to close
    /// the whole stack.
    /// </summary>
    private readonly int _depth;
    /// <summary>
    /// Raised on every load so a slower earlier fetch cannot overwrite a newer result.
    /// </summary>
    private int _loadGen;

    /// <summary>
    /// Root view: no account and no group, depth 1.
    /// </summary>
    public StartupChannelView() : this(null, null, null, 1) { }

    // The root view takes no account, so a saved preference has to be resolved
    // against the accounts the store holds rather than passed in.
    private StartupChannelView(IptvAccount? account, string? categoryId, string? title, int depth)
    {
        InitializeComponent();
        _account = account;
        _categoryId = categoryId;
        _depth = depth;
        var s = StartupChannelStrings.Ui;
        TitleLabel.Text = title ?? s.Title;
        HintLabel.Text = s.Hint;
        // Only the channel level has a group id; it uses the virtualized list instead of the row
        // stack.
        var channels = categoryId != null;
        RowsScroller.Visibility = channels ? Visibility.Collapsed : Visibility.Visible;
        ChannelsCard.Visibility = channels ? Visibility.Visible : Visibility.Collapsed;
        Loaded += (_, _) => Build();
    }

    private void Build()
    {
        if (_account == null)
        {
            BuildAccounts();
            return;
        }
        _ = LoadAsync(_account);
    }

    // The device's playlists. The checkmark is the saved one, not whichever tab
    // happens to be open.
    private void BuildAccounts()
    {
        ItemRows.Children.Clear();
        var s = StartupChannelStrings.Ui;
        var saved = StartupChannelStore.Current;
        var accounts = IptvStore.Accounts;
        // A saved account that no longer exists counts as no choice, so "None" carries the check
        // and no account does.
        var noneMine = saved == null ||
                       accounts.All(a => IptvAccountList.Id(a) != saved.AccountId);
        AddRow("StartupChannelNone", s.None, null, noneMine, () =>
        {
            StartupChannelStore.Set(null);
            Nav.Back();
        });
        for (var i = 0; i < accounts.Count; i++)
        {
            var account = accounts[i];
            var mine = !noneMine && IptvAccountList.Id(account) == saved!.AccountId;
            // Rows are named by index, not account id, so the names stay valid element names.
            AddRow("StartupChannelAccount_" + i, account.DisplayName,
                mine ? saved!.Name : null, mine, () =>
                    Nav.Push(new StartupChannelView(account, null, account.DisplayName, _depth + 1)),
                chevron: true);
        }
    }

    private async Task LoadAsync(IptvAccount account)
    {
        var gen = ++_loadGen;
        IptvSection? section;
        // A cached catalogue is used at once with no loading text or await.
        var cached = IptvRepository.CachedFor(account);
        if (cached != null)
        {
            section = Arranged(cached, account);
        }
        else
        {
            ShowStatus(Localized.Ui.IptvLoading);
            try
            {
                var catalogue = await IptvRepository.PeekAsync(account);
                // A stale load, or one finishing after the view left the tree, must not touch the
                // view.
                if (gen != _loadGen || !IsLoaded) return;
                section = Arranged(catalogue, account);
            }
            catch (IptvException exception)
            {
                // Unlike the success path, IsLoaded is not checked here.
                if (gen != _loadGen) return;
                ShowStatus(IptvView.FailureText(exception.Failure));
                return;
            }
        }
        ShowStatus(null);
        if (_categoryId == null)
            BuildCategories(account, section);
        else
            BuildChannels(account, section);
    }

    // The arranged section, not the raw one: a group the person hid in Settings
    // should not appear here, nor any channel inside one.
    private static IptvSection Arranged(IptvCatalogue catalogue, IptvAccount account)
    {
        return IptvArrangement.Arrange(
            catalogue.Section(IptvKind.Live), IptvArrangeStore.Tab(account, IptvKind.Live), IptvArrangeStore.LocksOpen);
    }

    private void BuildCategories(IptvAccount account, IptvSection section)
    {
        ItemRows.Children.Clear();
        var saved = StartupChannelStore.Current;
        var chosenAccount = saved != null && saved.AccountId == IptvAccountList.Id(account);
        var categories = section.ShownCategories;
        if (categories.Count == 0)
        {
            ShowStatus(Localized.Ui.IptvEmpty);
            RowsCard.Visibility = Visibility.Collapsed;
            return;
        }
        RowsCard.Visibility = Visibility.Visible;
        for (var i = 0; i < categories.Count; i++)
        {
            var category = categories[i];
            // Marked so the group holding the chosen channel is findable before
            // opening it, and so a screen reader names the one in effect.
            var mine = chosenAccount && section.ItemsOf(category.Id).Any(c => c.Id == saved!.StreamId);
            // The hint shows the saved channel's name under the group that holds it.
            AddRow("StartupChannelCategory_" + i, category.Name, mine ? saved!.Name : null, mine, () =>
                Nav.Push(new StartupChannelView(account, category.Id, category.Name, _depth + 1)),
                chevron: true, icon: false);
        }
    }

    private void BuildChannels(IptvAccount account, IptvSection section)
    {
        var saved = StartupChannelStore.Current;
        // A stream id only counts when it belongs to this account, since ids may repeat across
        // accounts.
        var mine = saved != null && saved.AccountId == IptvAccountList.Id(account);
        var rows = section.ItemsOf(_categoryId!)
            .Select(c => new StartupChannelRow(c, mine && c.Id == saved!.StreamId))
            .ToList();
        ChannelList.Tag = account;
        ChannelList.ItemsSource = rows;
        // The list stays in place even when empty; the status text explains it.
        if (rows.Count == 0) ShowStatus(Localized.Ui.IptvEmpty);
    }

    private void OnChannelClick(object sender, RoutedEventArgs e)
    {
        // _account is null only at the root, which never shows channel rows.
        if (sender is not FrameworkElement fe || fe.Tag is not StartupChannelRow row ||
            _account == null)
            return;
        StartupChannelStore.Set(new StartupChannel(IptvAccountList.Id(_account), row.Item.Id, row.Item.Name));
        // Pops every level down to the picker's caller, not just this view.
        for (var i = 0; i < _depth; i++) Nav.Back();
    }

    private void ShowStatus(string? text)
    {
        StatusLabel.Text = text ?? "";
        StatusLabel.Visibility = text == null ? Visibility.Collapsed : Visibility.Visible;
    }

    // One grouped row, through AuraParts so it is the same member of the
    // settings stack the rest of the app draws. `icon` is off for groups.
    private void AddRow(string name, string label, string? hint, bool chosen, Action onClick,
        bool chevron = false, bool icon = true)
    {
        // A hairline separates rows, so none appears before the first.
        if (ItemRows.Children.Count > 0) ItemRows.Children.Add(AuraParts.Hairline());
        var row = new Grid { Margin = new Thickness(10, 0, 10, 0) };
        row.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        row.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        if (icon)
        {
            row.Children.Add(AuraParts.IconTile(
                chosen ? "M5 12l5 5 9-10"
                    : name == "StartupChannelNone" ? "M6 6l12 12M18 6L6 18"
                    : "M12 8.4a1.6 1.6 0 1 0 0 3.2 1.6 1.6 0 0 0 0-3.2zM8.2 6.2a5.4 5.4 0 0 0 0 7.6M15.8 6.2a5.4 5.4 0 0 1 0 7.6M5.4 3.4a9.4 9.4 0 0 0 0 13.2M18.6 3.4a9.4 9.4 0 0 1 0 13.2M12 13v7.5M9.5 20.5h5"));
        }
        var text = AuraParts.LabelStack(label, hint, chosen ? FontWeights.ExtraBold : FontWeights.SemiBold);
        Grid.SetColumn(text, 1);
        row.Children.Add(text);
        // Groups have no icon tile, so a chosen group without a chevron shows the checkmark in the
        // last column.
        if (chevron || (!icon && chosen))
        {
            var mark = new AuraIcon
            {
                Data = chevron ? "M9 5l7 7-7 7" : "M5 12l5 5 9-10",
                Width = 18,
                Height = 18,
                StrokeWidth = 2,
                Opacity = 0.45,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(12, 0, 0, 0),
            };
            mark.SetResourceReference(AuraIcon.StrokeProperty, "Aura.Ink");
            Grid.SetColumn(mark, 2);
            row.Children.Add(mark);
        }
        var button = new Button
        {
            Name = name,
            Content = row,
            Style = (Style)FindResource(hint != null ? "SettingsActionRowTwoLine" : "SettingsActionRow"),
        };
        AutomationProperties.SetName(button, label);
        // Matches the status used by channel rows, so screen readers report the choice the same
        // way at every level.
        AutomationProperties.SetItemStatus(button, chosen ? "chosen" : "");
        button.Click += (_, _) => onClick();
        ItemRows.Children.Add(button);
    }
}
