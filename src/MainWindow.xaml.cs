using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Renteno.Config;
using Renteno.Helpers;
using Renteno.Iptv;
using Renteno.Models;
using Renteno.Referral;
using Renteno.Storage;
using Renteno.Views;

namespace Renteno;

/// <summary>
/// The main window: the rail of destinations, the page area that <see cref="Nav"/> fills, and
/// the overlays (splash, PIN pad, first-launch referral prompt) on top.
/// </summary>
public partial class MainWindow : Window
{
    private NavDestination _open;
    private bool _lockShown;
    private readonly SplashView _splash = new();
    private PinEntryView? _pad;
    private WindowState _beforeImmersive;

    public MainWindow()
    {
        InitializeComponent();
        Nav.Attach(Page, Open, AskPin, SetImmersive, ShowOverlay);
        RailColumn.Width = AuraLayout.SidebarColumnWidth;
        Nav.Changed += OnPageChanged;
        Rail.Chosen += Open;
        NavMenu.Changed += DrawRail;
        MenuLock.Changed += OnLockChanged;
        Overlays.Children.Add(_splash);
        Loaded += (_, _) => Start();
    }

    /// <summary>Opens the first page, plays the startup channel on it, then takes the splash down.</summary>
    private void Start()
    {
        var start = NavMenu.ChosenStart ?? NavMenu.FirstOpening ?? NavDestination.Library;
        var channel = StartupChannelStore.Current;
        var account = StartupAccount(channel);
        bool play = StartupChannelRules.ShouldPlay(start == NavDestination.Iptv, channel, account != null,
            MenuLock.IsLocked(NavDestination.Iptv));
        // The channel's account is made active first, so the IPTV page opens on it.
        if (play) IptvStore.Activate(account);
        Open(start);
        if (play) (Nav.Current as IptvView)?.PlayStartupChannel(channel.StreamId);
        Dispatcher.InvokeAsync(() =>
        {
            Overlays.Children.Remove(_splash);
            TryAskReferral();
        }, DispatcherPriority.ContextIdle);
    }

    /// <summary>Shows <paramref name="d"/> on a fresh stack, or its lock screen while it is locked.</summary>
    private void Open(NavDestination d)
    {
        _open = d;
        _lockShown = MenuLock.IsLocked(d);
        DrawRail();
        Nav.Open(_lockShown ? new MenuLockView(d) : PageFor(d));
    }

    private static FrameworkElement PageFor(NavDestination d) => d switch
    {
        NavDestination.Movies => new CategoryView(NavRailControl.LabelFor(d), 0, "movie", CategoryKind.Latest),
        NavDestination.Series => new CategoryView(NavRailControl.LabelFor(d), 0, "tv", CategoryKind.Latest),
        NavDestination.Library => new LibraryView(),
        NavDestination.Search => new SearchView(),
        NavDestination.Iptv => new IptvView(),
        NavDestination.Settings => SettingsPage(),
        // src holds no page for the others: their title stands in.
        _ => new TextBlock { Text = NavRailControl.LabelFor(d), FontSize = 28, FontWeight = FontWeights.SemiBold, Margin = AuraLayout.PagePadding },
    };

    /// <summary>The settings views src holds: two cards inline, the rest one row each leading to its page.</summary>
    private static FrameworkElement SettingsPage()
    {
        var list = new StackPanel { Margin = AuraLayout.PagePadding, MaxWidth = 760, HorizontalAlignment = HorizontalAlignment.Left };
        list.Children.Add(new LockPinCard());
        list.Children.Add(new ReferralCard());
        list.Children.Add(new AppearanceCard());
        list.Children.Add(new SettingsPreview());
        list.Children.Add(new PlayerPrefCard());
        Strings t = Localized.Ui;
        list.Children.Add(Row(IptvAccountStrings.Ui.Accounts, IptvAccountStrings.Ui.AccountsHint, AuraIconPaths.Iptv, () => new IptvAccountsView()));
        // The arrangement belongs to the active account: with none, there is nothing to arrange.
        if (IptvStore.Account != null)
            list.Children.Add(Row(ArrangeStrings.Ui.CategoriesAndChannels, ArrangeStrings.Ui.CategoriesHint, AuraIconPaths.Order, () => new IptvArrangeView()));
        var startup = Row(StartupChannelStrings.Ui.Title, StartupChannelSummary(), AuraIconPaths.Play, () => new StartupChannelView());
        // The summary follows the stored channel while the page is up.
        Action follow = () => startup.Dispatcher.BeginInvoke(() => SetHint(startup, StartupChannelSummary()));
        startup.Loaded += (_, _) => { StartupChannelStore.Changed += follow; SetHint(startup, StartupChannelSummary()); };
        startup.Unloaded += (_, _) => StartupChannelStore.Changed -= follow;
        list.Children.Add(startup);
        list.Children.Add(Row(t.SettingsStartPage, AuraStrings.Ui.StartPageHint, AuraIconPaths.Home, () => new LibrarySettingsView(LibrarySettingsView.Mode.StartPage)));
        list.Children.Add(Row(t.SettingsLibraryOrder, t.SettingsLibraryOrderHint, AuraIconPaths.Order, () => new LibrarySettingsView(LibrarySettingsView.Mode.LibraryOrder)));
        list.Children.Add(Row(t.EditMenu, t.EditMenuHint, AuraIconPaths.Menu, () => new MenuEditorView()));
        return new ScrollViewer { Content = list, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
    }

    /// <summary>Which channel plays at start, and on which account, or "none".</summary>
    private static string StartupChannelSummary()
    {
        var channel = StartupChannelStore.Current;
        return StartupChannelRules.Label(channel, StartupAccount(channel)?.DisplayName, StartupChannelStrings.Ui.None);
    }

    /// <summary>The account the startup channel belongs to, or null when it is gone.</summary>
    private static IptvAccount? StartupAccount(StartupChannel? channel) =>
        IptvStore.Accounts.FirstOrDefault(a => IptvAccountList.Id(a) == channel?.AccountId);

    private static Button Row(string label, string hint, string icon, Func<FrameworkElement> page)
    {
        var grid = new Grid();
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        grid.ColumnDefinitions.Add(new ColumnDefinition());
        grid.Children.Add(AuraParts.IconTile(icon));
        var labels = AuraParts.LabelStack(label, hint, FontWeights.Medium);
        Grid.SetColumn(labels, 1);
        grid.Children.Add(labels);
        var row = new Button { Content = grid, Style = (Style)Application.Current.FindResource("SettingsActionRowTwoLine") };
        System.Windows.Automation.AutomationProperties.SetName(row, label);
        row.Click += (_, _) => Nav.Push(page());
        return row;
    }

    /// <summary>The second line of a settings row.</summary>
    private static void SetHint(Button row, string hint) =>
        ((TextBlock)((StackPanel)((Grid)row.Content).Children[1]).Children[1]).Text = hint;

    private void DrawRail() => Rail.Show(NavMenu.Rail(keep: _open), _open);

    /// <summary>Swaps the open destination between its page and its lock screen when its lock turns.</summary>
    private void OnLockChanged()
    {
        if (MenuLock.IsLocked(_open) != _lockShown) Open(_open);
        else OnPageChanged();
    }

    private void OnPageChanged()
    {
        // A surface that a content lock hides stays hidden while that lock is up.
        if (Nav.Current is ILockSurface surface)
            Nav.Current.Visibility = surface.HiddenByLock ? Visibility.Hidden : Visibility.Visible;
        TryAskReferral();
    }

    private void AskPin(PinPurpose purpose, NavDestination? target)
    {
        if (_pad != null) return;
        // The PIN the settings trip already proved stands in for the pad where MenuLock allows it.
        bool granted = purpose switch
        {
            PinPurpose.Unlock => MenuLock.UnlockGranted(),
            PinPurpose.UnlockItem => target is { } item && MenuLock.UnlockItemGranted(item),
            PinPurpose.Remove => MenuLock.RemoveGranted(),
            PinPurpose.Verify => MenuLock.VerifyGranted(),
            _ => false,
        };
        if (granted) return;
        // A change asks the current PIN, then a new one; with the grace only the new one is asked.
        if (purpose == PinPurpose.Change
            && EditorPinGrace.Current.Answer(asksCurrentPin: true, thenNewPin: true) == PinGraceAnswer.SkipToNewPin)
            purpose = PinPurpose.ChangeNoVerify;
        _pad = new PinEntryView(purpose, _ =>
        {
            Overlays.Children.Remove(_pad);
            _pad = null;
            TryAskReferral();
        }, target);
        Overlays.Children.Add(_pad);
    }

    /// <summary>Asks for a referral code once, on the first launch, when nothing covers the window.</summary>
    private void TryAskReferral()
    {
        if (ReferralStore.PromptAsked) return;
        bool splashUp = Overlays.Children.Contains(_splash), padUp = _pad != null;
        // Anything else over the window came through Nav.Overlay (a settings card's PIN pad or sheet).
        var overlays = new ShellOverlays(SplashUp: splashUp, UpdateGateUp: false, MaintenanceUp: false, PinUp: padUp,
            OtherModalUp: Overlays.Children.Count > (splashUp ? 1 : 0) + (padUp ? 1 : 0), PlayerUp: Nav.Current is IPlayerSurface);
        if (overlays.AnyUp) return;
        ReferralStore.MarkPromptAsked();
        Action? close = null;
        close = ShowOverlay(new ReferralEntryView(firstLaunch: true, _ => close()), sheet: true);
    }

    /// <summary>
    /// Lays <paramref name="view"/> over the window and returns what takes it down. With
    /// <paramref name="sheet"/> it sits centred on a sheet over a scrim that takes the clicks;
    /// without, the view brings its own scrim (the PIN pad).
    /// </summary>
    private Action ShowOverlay(FrameworkElement view, bool sheet)
    {
        FrameworkElement layer = view;
        if (sheet)
        {
            var card = new Border { Child = view, CornerRadius = new CornerRadius(12), HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
            card.SetResourceReference(Border.BackgroundProperty, "Aura.Sheet");
            var scrim = new Grid { Children = { card } };
            scrim.SetResourceReference(Panel.BackgroundProperty, "Aura.Scrim");
            layer = scrim;
        }
        Overlays.Children.Add(layer);
        return () => Overlays.Children.Remove(layer);
    }

    /// <summary>Full screen with the rail hidden, or back to the window as it was.</summary>
    private void SetImmersive(bool on)
    {
        // A call for the state already shown changes nothing, so no stale state is restored.
        if (on == (RailBand.Visibility == Visibility.Collapsed)) return;
        if (on) _beforeImmersive = WindowState;
        RailBand.Visibility = on ? Visibility.Collapsed : Visibility.Visible;
        RailColumn.Width = on ? new GridLength(0) : AuraLayout.SidebarColumnWidth;
        // Normal first, so the borderless window is maximised over the taskbar.
        WindowState = WindowState.Normal;
        WindowStyle = on ? WindowStyle.None : WindowStyle.SingleBorderWindow;
        WindowState = on ? WindowState.Maximized : _beforeImmersive;
    }

    /// <summary>Escape first closes what the page has open, then goes back.</summary>
    protected override void OnKeyDown(KeyEventArgs e)
    {
        base.OnKeyDown(e);
        if (e.Handled || e.Key != Key.Escape) return;
        if (Nav.Current is IptvAccountsView accounts && accounts.TryCancelOnEscape()) return;
        if (Nav.Current is IptvView iptv && iptv.TryClosePopupOnEscape()) return;
        e.Handled = Nav.Back();
    }
}
