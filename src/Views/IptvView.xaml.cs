/*
 * Shows either an add-account form or the active IPTV account's catalogue, laid out as content
 * tabs, a row of category chips and a grid of cards. Refresh picks which of the two is visible
 * from IptvStore's active account. LoadAsync fetches the catalogue through IptvRepository, then
 * Render builds the tabs and chips and, through Fill and SetItems, the cards. Render rebuilds the
 * cards only when the tab, category or arrangement differs from what _shown and _shownArrangement
 * record. Store events are subscribed on Loaded and dropped on Unloaded, and each one brings the
 * cards or the shelf back in sync. A startup channel and the channel the player was closed on are
 * both replayed once a catalogue is present.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Renteno.Config;
using Renteno.Iptv;
using Renteno.Network;
using Renteno.Storage;
using Input = System.Windows.Input;
using Media = System.Windows.Media;

namespace Renteno.Views
{
    public partial class IptvView : UserControl
    {
        /// <summary>
        /// The cards bound to CardsHost. SetItems replaces the whole list and never edits it in
        /// place, and Cards() filters it down to the card view models.
        /// </summary>
        private List<object> Items { get; set; } = new();
        /// <summary>
        /// The last picked category id for each tab, so switching tabs returns to it. Render falls
        /// back to the first shown category when the remembered id is no longer listed.
        /// </summary>
        private readonly Dictionary<IptvKind, string> _selected = new();
        /// <summary>
        /// Memo of arranged sections, looked up through the inputs that InputsFor builds. It is
        /// cleared when the account goes away or changes, and WarmOtherTabs fills it from a
        /// background task.
        /// </summary>
        private readonly IptvArrangedMemo _arranged = new();

        private IptvAccount? _account;
        private IptvCatalogue? _catalogue;
        /// <summary>
        /// Render moves this to the first tab that has items when the current tab's section is
        /// empty.
        /// </summary>
        private IptvKind _tab = IptvKind.Live;
        /// <summary>
        /// The tab and category whose cards are on screen. Setting it to null makes the next Render
        /// rebuild the shelf, which happens on account change, live format change or changed
        /// catalogue content.
        /// </summary>
        private (IptvKind Kind, string? CategoryId)? _shown;
        /// <summary>
        /// True while Render sets the chip selection itself, so OnCategorySelected does not treat
        /// that as a user pick and re-enter Render.
        /// </summary>
        private bool _suppressPick;
        /// <summary>
        /// Raised by every load and by account removal. A load compares its own value after the
        /// await and drops its result once this has moved on.
        /// </summary>
        private int _loadGen;

        private FormKind _formKind = FormKind.Xtream;
        /// <summary>
        /// The account built from the last picked file. It stays null until a read produces one,
        /// and is cleared on a new pick and after a successful add.
        /// </summary>
        private M3uFileAccount? _pickedFile;

        /// <summary>
        /// Id of the channel the live player was closed on. RestoreChannel clears it only once the
        /// channel's card is found.
        /// </summary>
        private string? _restoreChannelId;
        /// <summary>
        /// When set, the view only ever shows the add form, even if accounts exist.
        /// </summary>
        private readonly bool _adding;

        private const string XtreamKindName = "Xtream Codes";
        private const string M3uKindName = "M3U";

        /// <summary>
        /// The live format that Fill last built cards with. It is compared with
        /// IptvStore.LiveFormat on load and on store changes to detect a switch.
        /// </summary>
        private IptvLiveFormat _shownFormat;
        /// <summary>
        /// A stream id waiting to play once the view is loaded and a catalogue is present.
        /// PlayPendingStartup consumes it, and a failed load drops it.
        /// </summary>
        private string? _startupStream;

        /// <summary>
        /// Ids of the extra locked chip and of the All and Favorites categories. A startup channel
        /// is looked up only outside the last two.
        /// </summary>
        private const string LockedChipId = "★locked";
        private const string AllId = "★all";
        private const string FavoritesId = "★fav";
        /// <summary>
        /// Card width for movies and series, and the default of GridItemWidth. The live card width
        /// is derived from it.
        /// </summary>
        private const double StandardItemWidth = 132;
        /// <summary>
        /// The arrangement version and lock state at the last fill. When either differs, Render
        /// refills the shelf.
        /// </summary>
        private (int Version, bool Open) _shownArrangement;

        public IptvView(bool addAccount = false)
        {
            // Add mode shows the back button. Store handlers are attached later, in OnLoaded, so
            // store events reach the view only while it is loaded.
            _adding = addAccount;
            InitializeComponent();
            if (addAccount) FormBack.Visibility = Visibility.Visible;
            FormBack.Click += (_, _) => Helpers.Nav.Back();

            Strings t = Localized.Ui;
            // Both page titles use the navigation rail's label for this destination.
            FormPageTitle.Text = CataloguePageTitle.Text =
                NavRailControl.LabelFor(Helpers.NavDestination.Iptv);
            FormTitle.Text = t.IptvManualTitle;
            FormBody.Text = t.IptvManualBody;
            XtreamKindButton.Content = XtreamKindName;
            M3uKindButton.Content = M3uKindName;
            IptvFileStrings f = IptvFileStrings.Ui;
            FileKindButton.Content = f.KindFile;
            NameLabel.Text = IptvAccountStrings.Ui.NameLabel;
            FileLabel.Text = f.FileLabel;
            PickFileButton.Content = f.PickFile;
            ServerLabel.Text = t.IptvFieldServer;
            UserLabel.Text = t.IptvFieldUsername;
            PasswordLabel.Text = t.IptvFieldPassword;
            M3uLabel.Text = t.IptvFieldM3u;
            ConnectButton.Content = t.IptvConnect;
            CheckingLabel.Text = t.IptvChecking;
            BusyLabel.Text = t.IptvLoading;
            RetryButton.Content = t.Retry;
            EmptyLabel.Text = t.IptvEmpty;
            // Gives each input an accessible name that matches its visible label text.
            AutomationProperties.SetName(ServerBox, t.IptvFieldServer);
            AutomationProperties.SetName(UserBox, t.IptvFieldUsername);
            AutomationProperties.SetName(PasswordBox, t.IptvFieldPassword);
            AutomationProperties.SetName(M3uBox, t.IptvFieldM3u);
            AutomationProperties.SetName(NameBox, IptvAccountStrings.Ui.NameLabel);
            // _formKind starts as Xtream, so at first only the Xtream fields show.
            PaintFormKind();

            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // MenuLock changes share OnStoreChanged with account changes.
            IptvStore.Changed += OnStoreChanged;
            FavoritesStore.Changed += OnFavoriteChanged;
            WatchStore.Changed += OnWatchChanged;
            IptvRepository.Changed += OnCatalogueChanged;
            MenuLock.Changed += OnStoreChanged;
            // The steps below catch up on anything that changed while the view was unloaded.
            // RestoreChannel comes last, once the shelf is current.
            Refresh();
            AdoptFresh();
            // Live cards built with a different format are stale. Clearing _shown makes Render
            // rebuild them with the current ratio.
            if (_shown is { Kind: IptvKind.Live }
                && IptvStore.LiveFormat != _shownFormat)
            {
                _shown = null;
                Render();
            }
            PaintLiveNames();
            OnWatchChanged();
            SyncFavorites();
            // On Favorites, the ids of the arranged favorites are compared in order with the ids
            // of the cards. For example, favorites [a, b] against cards [a] differ, so a star
            // flipped while away forces a refill.
            if (_shown is { CategoryId: FavoritesId }
                && !SectionOf(_tab).ItemsOf(FavoritesId)
                    .Select(i => i.Id).SequenceEqual(Cards().Select(
                        c => IptvIds.Parse(c.Item.ImdbId)?.Id)))
                Render(favoritesChanged: true);
            RestoreChannel();
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // Detaches the same five handlers. The events are reached through type names, so they
            // would otherwise keep calling into a view that is off screen.
            IptvStore.Changed -= OnStoreChanged;
            FavoritesStore.Changed -= OnFavoriteChanged;
            WatchStore.Changed -= OnWatchChanged;
            IptvRepository.Changed -= OnCatalogueChanged;
            MenuLock.Changed -= OnStoreChanged;
        }

        // The repository may raise this off the UI thread; a fresher
        // catalogue is adopted on the dispatcher.
        private void OnCatalogueChanged() =>
            Dispatcher.BeginInvoke(AdoptFresh);

        /// <summary>
        /// Runs only while a catalogue is already showing, and stops when the repository's cache
        /// holds nothing new for this account. The account is read once into a local so every step
        /// below uses the same one.
        /// </summary>
        private void AdoptFresh()
        {
            IptvAccount? account = _account;
            if (account is null || _catalogue is null) return;
            IptvCatalogue? fresh = IptvRepository.CachedFor(account);
            if (fresh is null || fresh == _catalogue) return;
            _catalogue = fresh;
            // Compares the items the fresh catalogue gives for the shown tab and category with the
            // cards, as (id, name, icon) triples in order. Only a difference clears _shown, so
            // unchanged cards stay in place while Render still updates the tabs and chips.
            if (_shown is { Kind: var kind, CategoryId: var category })
            {
                IEnumerable<(string, string, string)> shown = SectionOf(kind)
                    .ItemsOf(category)
                        .Select(i => (IptvIds.Of(account, i), i.Name, i.Icon));
                IEnumerable<(string, string, string)> cards = Cards()
                    .Select(c => (c.Item.ImdbId, c.Item.Title,
                        c.Item.PosterUrl));
                if (!shown.SequenceEqual(cards)) _shown = null;
            }
            Render();
        }

        private void PaintLiveNames()
        {
            // Every card with FitArtwork set takes IptvStore.LiveNames as its label override. This
            // is reapplied after load and after each store change.
            foreach (ViewModels.CardVM card in Cards().Where(c => c.FitArtwork))
                card.LabelsOverride = IptvStore.LiveNames;
        }

        private void OnStoreChanged()
        {
            // Handles both account store and menu lock changes. A live format switch drops _shown
            // so the live cards are rebuilt, and then Refresh renders or reloads.
            if (_shown is { Kind: IptvKind.Live }
                && IptvStore.LiveFormat != _shownFormat)
                _shown = null;
            Refresh();
            PaintLiveNames();
        }

        // ---------------------------------------------------- catalogue state

        private void Refresh()
        {
            // Settles on one of three states: add mode, no active account (both show the form), or
            // the catalogue for the active account.
            IptvAccount? shown = IptvStore.Account;
            PaintAccountPicker();
            if (_adding)
            {
                CatalogueHost.Visibility = Visibility.Collapsed;
                FormHost.Visibility = Visibility.Visible;
                return;
            }
            // With no active account, all per-account state is reset. Raising _loadGen makes any
            // load still in flight discard its result.
            if (shown is null)
            {
                _account = null;
                _catalogue = null;
                _loadGen++;
                _arranged.Clear();
                SetItems(new());
                _shown = null;
                CatalogueHost.Visibility = Visibility.Collapsed;
                Busy.Visibility = Visibility.Collapsed;
                FailedPanel.Visibility = Visibility.Collapsed;
                FormHost.Visibility = Visibility.Visible;
                return;
            }
            FormHost.Visibility = Visibility.Collapsed;

            // The same account id under a different instance is adopted in place. The cached
            // catalogue is preferred, the old one is kept otherwise, and no reload happens. After
            // this, the next check sees the two as equal.
            if (_account is not null && shown != _account
                && IptvAccountList.Id(shown) == IptvAccountList.Id(_account))
            {
                _account = shown;
                _catalogue = IptvRepository.CachedFor(shown) ?? _catalogue;
            }
            // A different account resets tab, chips, memo and cards before loading its catalogue.
            if (shown != _account)
            {
                _account = shown;
                _catalogue = null;
                _tab = IptvKind.Live;
                _arranged.Clear();
                _selected.Clear();
                _shown = null;
                SetItems(new());
                // Switching never leaves this login's shelves standing under
                // the name of the one it left.
                _ = LoadAsync(reload: false);
                return;
            }
            // With the same account, a present catalogue is re-rendered. A null catalogue means a
            // load is pending or failed, and LoadAsync handles that display.
            if (_catalogue is not null) Render();
        }

        // The account chip shows once there are two accounts. With one it has
        // nothing to pick and stays hidden.
        private void PaintAccountPicker()
        {
            // The rows are rebuilt on every call. The selected row is the one whose account equals
            // the active one, and the chip shows an empty label when none is active.
            System.Collections.Generic.IReadOnlyList<IptvAccount> all =
                IptvStore.Accounts;
            if (_adding || all.Count < 2)
            {
                // Don't leave an open popup over the add form.
                AccountPopup.IsOpen = false;
                AccountChip.Visibility = Visibility.Collapsed;
                return;
            }

            IptvAccount? active = IptvStore.Account;
            AccountChip.Content = active?.DisplayName ?? "";
            AutomationProperties.SetName(AccountChip,
                IptvAccountStrings.Ui.Accounts);
            var rows = all.Select(a => new AccountPick(a.DisplayName, a))
                .ToList();
            AccountList.ItemsSource = rows;
            AccountList.SelectedItem = rows.FirstOrDefault(p => p.Account == active);
            AccountChip.Visibility = Visibility.Visible;
        }

        // Walk up from the clicked element until the row, with its data context.
        private void OnAccountPicked(object sender, Input.MouseButtonEventArgs e)
        {
            // The walk stops without a pick at the first element that is not a Visual, such as
            // text content inside a row, or when it runs out of parents.
            for (DependencyObject? at = e.OriginalSource as DependencyObject;
                 at is not null;
                 at = Media.VisualTreeHelper.GetParent(at))
            {
                if (at is ListBoxItem { DataContext: AccountPick pick })
                {
                    PickAccount(pick);
                    return;
                }
                if (at is not Media.Visual) return;
            }
        }

        private void OnAccountListKey(object sender, Input.KeyEventArgs e)
        {
            // Only Enter and Space pick the selected row. Other keys are left for the list's own
            // navigation.
            if (e.Key is not (Input.Key.Enter or Input.Key.Space)) return;
            if (AccountList.SelectedItem is not AccountPick pick) return;
            e.Handled = true;
            PickAccount(pick);
        }

        private void PickAccount(AccountPick pick)
        {
            // Focus returns to the chip before the store switches account, so keyboard focus is
            // not left inside the closed popup.
            AccountPopup.IsOpen = false;
            AccountChip.Focus();
            IptvStore.Activate(pick.Account);
        }

        // Escape closes the popup, and only that.
        internal bool TryClosePopupOnEscape()
        {
            // Returns true only when it closed the popup, which tells the caller whether the key
            // was used.
            if (!AccountPopup.IsOpen) return false;
            AccountPopup.IsOpen = false;
            AccountChip.Focus();
            return true;
        }

        private async Task LoadAsync(bool reload)
        {
            // The account is captured so a switch during the await cannot change which account
            // this load is for. gen marks this load as the newest.
            IptvAccount? account = _account;
            if (account is null) return;
            int gen = ++_loadGen;

            FailedPanel.Visibility = Visibility.Collapsed;
            CatalogueHost.Visibility = Visibility.Collapsed;
            // The busy ring shows only for a forced reload or when nothing is cached yet.
            // Otherwise the cached catalogue is expected to arrive quickly.
            Busy.Visibility = IptvRepository.CachedFor(account) is null || reload
                ? Visibility.Visible
                : Visibility.Collapsed;

            try
            {
                IptvCatalogue catalogue = await IptvRepository.LoadAsync(account, reload);
                if (gen != _loadGen) return; // account changed while waiting

                _catalogue = catalogue;
                Busy.Visibility = Visibility.Collapsed;
                CatalogueHost.Visibility = Visibility.Visible;
                Render();
                // Both of these need a loaded catalogue, so they run after Render. They return the
                // shelf to a closed channel and play a waiting startup channel.
                RestoreChannel();
                PlayPendingStartup();
            }
            catch (IptvException ex)
            {
                if (gen != _loadGen) return;
                // A failed load drops the pending startup channel.
                _startupStream = null;
                Busy.Visibility = Visibility.Collapsed;
                FailedLabel.Text = FailureText(ex.Failure);
                FailedPanel.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Any failure not matched here, including plain network errors, gets the network message.
        /// The add form uses the same text.
        /// </summary>
        internal static string FailureText(IptvFailure failure) => failure switch
        {
            IptvFailure.Auth => Localized.Ui.IptvFailAuth,
            IptvFailure.Expired => Localized.Ui.IptvFailExpired,
            IptvFailure.Empty => Localized.Ui.IptvFailEmpty,
            _ => Localized.Ui.IptvFailNetwork,
        };

        /// <summary>
        /// Forces a reload, so the busy ring shows even when a cached catalogue exists.
        /// </summary>
        private void OnRetry(object sender, RoutedEventArgs e) => _ = LoadAsync(reload: true);

        // --------------------------------------------------------------- shelf

        private IptvSection SectionOf(IptvKind kind)
        {
            // Gives the empty section when there is no catalogue or account. Otherwise the memo
            // returns the arrangement for these inputs.
            IptvArrangedMemo.Inputs? inputs = InputsFor(kind);
            return inputs is null ? IptvSection.Empty : _arranged.Get(inputs);
        }

        private IptvArrangedMemo.Inputs? InputsFor(IptvKind kind)
        {
            IptvCatalogue? raw = _catalogue;
            IptvAccount? account = _account;
            if (raw is null || account is null) return null;
            // Gathers everything the arrangement is built from: the account key, the raw
            // catalogue, the kind, the tab's arrangement, the lock state, the favorite ids for
            // this kind, and the All and Favorites labels.
            return new IptvArrangedMemo.Inputs(
                IptvIds.CatalogueKey(account),
                raw, kind,
                IptvArrangeStore.Tab(account, kind),
                IptvArrangeStore.LocksOpen,
                IptvIds.FavoriteProviderIds(FavoritesStore.Ids, account, kind),
                Localized.Ui.IptvAll, Localized.Ui.IptvFavorites);
        }

        // Arranges the inactive tabs in the background so their first open is
        // memo-warm. A tab already in the memo is skipped.
        private void WarmOtherTabs(
            System.Collections.Generic.IEnumerable<IptvKind> tabs)
        {
            // The inputs are built on the UI thread, and only the arranging runs on the pool
            // thread. The list is materialized before Task.Run so the background work does not
            // read view state.
            var pending = tabs.Where(k => k != _tab).Select(InputsFor)
                .OfType<IptvArrangedMemo.Inputs>()
                .Where(i => _arranged.Peek(i) is null)
                .ToList();
            if (pending.Count == 0) return;
            // Fire and forget: the task is not awaited, and Render does not wait for it.
            _ = Task.Run(() =>
            {
                foreach (IptvArrangedMemo.Inputs i in pending)
                    _arranged.Warm(i);
            });
        }

        // favoritesChanged marks a star flip.
        private void Render(bool favoritesChanged = false)
        {
            if (_catalogue is null || _account is null) return;

            // Only tabs with items are shown.
            var tabs = new[] { IptvKind.Live, IptvKind.Movie, IptvKind.Series }
                .Where(k => _catalogue.Section(k).Items.Count > 0).ToList();
            // When the current tab has emptied, the first non-empty tab takes over. When every tab
            // is empty, _tab stays as it is.
            if (tabs.Count > 0 && !tabs.Contains(_tab)) _tab = tabs[0];

            BuildTabs(tabs);

            IptvSection section = SectionOf(_tab);
            var all = section.ShownCategories;
            // Keeps the remembered category if it is still shown, otherwise takes the first one,
            // and gives null when the tab has no categories. For example, a remembered id that has
            // since been locked away falls back to the first chip.
            string? current = _selected.TryGetValue(_tab, out string? picked)
                && all.Any(c => c.Id == picked)
                ? picked : all.FirstOrDefault()?.Id;
            if (current is not null) _selected[_tab] = current;

            _suppressPick = true;
            var source = all.Select(c => new IptvCategoryRow(c.Id, c.Name)).ToList();
            // The locked chip is added only while locks are closed and this tab actually has
            // locked categories.
            if (!IptvArrangeStore.LocksOpen &&
                IptvArrangeStore.Tab(_account, _tab).Locked.Count > 0)
                source.Add(new IptvCategoryRow(LockedChipId,
                    ArrangeStrings.Ui.LockedCategories));
            // Same rows do not touch the list. Rebinding here rebuilds every
            // chip.
            if (CategoryList.ItemsSource is not List<IptvCategoryRow> prev
                || !prev.SequenceEqual(source))
                CategoryList.ItemsSource = source;
            // The bound list, found by id, so the row on screen is the one
            // selected.
            var bound = (List<IptvCategoryRow>)CategoryList.ItemsSource;
            CategoryList.SelectedItem = bound.FirstOrDefault(r => r.Id == current);
            // Keep the picked chip in view.
            if (CategoryList.SelectedItem is { } keep) CategoryList.ScrollIntoView(keep);
            _suppressPick = false;

            // Same tab, same category and same arrangement keep the shelf as
            // it is, unless a star flipped on Favorites.
            if (_shown is { } shown && shown.Kind == _tab && shown.CategoryId == current
                && !(favoritesChanged && current == FavoritesId)
                && _shownArrangement == ArrangementState)
            {
                // The empty label is updated even when the shelf is kept, because a kept shelf can
                // still be empty.
                EmptyLabel.Visibility = Items.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
                WarmOtherTabs(tabs);
                return;
            }

            // Records what is now on screen. Fill gets an empty id when the tab has no category.
            _shown = (_tab, current);
            _shownArrangement = ArrangementState;
            Fill(section.ItemsOf(current), current ?? "");
            EmptyLabel.Visibility = Items.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
            WarmOtherTabs(tabs);
        }

        private void BuildTabs(List<IptvKind> tabs)
        {
            // The tab buttons are rebuilt on every Render. Tag "on" marks the active one, and each
            // button gets a stable element name built from its kind's slug.
            Tabs.Children.Clear();
            foreach (IptvKind kind in tabs)
            {
                var button = new Button
                {
                    Style = (Style)FindResource("IptvPill"),
                    Content = kind switch
                    {
                        IptvKind.Live => Localized.Ui.IptvTabLive,
                        IptvKind.Movie => Localized.Ui.IptvTabMovies,
                        _ => Localized.Ui.IptvTabSeries,
                    },
                    Tag = kind == _tab ? "on" : null,
                    Name = "IptvTab_" + IptvIds.Slug(kind),
                };
                IptvKind captured = kind;
                button.Click += (_, _) =>
                {
                    // Same tab, no repaint.
                    if (_tab == captured) return;
                    _tab = captured;
                    Render();
                };
                Tabs.Children.Add(button);
            }
        }

        private void Fill(IReadOnlyList<IptvItem> items, string categoryId)
        {
            // Live cards play the channel and carry the category they were opened from, so
            // OnLiveClosed can return to it. Movie and series cards open their detail page.
            IptvAccount? account = _account;
            if (account is null) return;
            // The format the live cards are built with, so a later change is
            // noticed.
            _shownFormat = IptvStore.LiveFormat;
            double liveRatio = IptvLiveLayout.Ratio(_shownFormat);
            var boxed = new List<object>(items.Count);
            foreach (IptvItem item in items)
            {
                // Each closure captures its own item.
                IptvItem it = item;
                boxed.Add(it.Kind == IptvKind.Live
                    ? ViewModels.IptvCards.Card(account, it,
                        () => PlayChannel(it, categoryId), false, liveRatio)
                    : ViewModels.IptvCards.Card(account, it,
                        () => ViewModels.IptvCards.OpenDetail(account, it)));
            }
            SetItems(boxed);
        }

        private void SetItems(List<object> items)
        {
            // The width is set before the list is bound. Live cards take a width derived from the
            // shown format and the standard width, and other tabs use the standard width.
            GridItemWidth = _tab == IptvKind.Live
                ? IptvLiveLayout.CardWidth(_shownFormat, StandardItemWidth, 18)
                : StandardItemWidth;
            Items = items;
            // A new list is assigned rather than the old one edited, so the grid sees every change
            // as a fresh source.
            CardsHost.ItemsSource = items;
        }

        // -------------------------------------------------------------- events

        public double GridItemWidth
        {
            // A dependency property so the card template can bind its width. It defaults to the
            // standard card width.
            get => (double)GetValue(GridItemWidthProperty);
            set => SetValue(GridItemWidthProperty, value);
        }

        public static readonly DependencyProperty GridItemWidthProperty =
            DependencyProperty.Register(nameof(GridItemWidth), typeof(double),
                typeof(IptvView), new PropertyMetadata(StandardItemWidth));

        // A wheel turn over the chip row scrolls it sideways. The row is one
        // line.
        private void OnCategoryWheel(object sender, Input.MouseWheelEventArgs e)
        {
            // Applies only when the chip row can actually scroll. Otherwise the wheel event passes
            // on unhandled.
            if (FindChild<ScrollViewer>(CategoryList) is not { ScrollableWidth: > 0 } view) return;
            // A positive delta scrolls left. For example, a delta of 120 at offset 300 moves to
            // 180.
            view.ScrollToHorizontalOffset(view.HorizontalOffset - e.Delta);
            e.Handled = true;
        }

        private void PlayChannel(IptvItem channel, string categoryId)
        {
            IptvAccount? account = _account;
            if (account is null) return;
            // OnLiveClosed is passed as the close callback, so the shelf can return to the channel
            // later.
            ViewModels.IptvCards.PlayChannel(account, channel, categoryId, OnLiveClosed);
        }

        internal void PlayStartupChannel(string streamId)
        {
            // Deferred until the view is loaded; once loaded, the channel
            // plays now if the catalogue is already there.
            _startupStream = streamId;
            if (!IsLoaded)
            {
                // The Loaded hook removes itself after running once.
                Loaded += DeferredChannel;
                return;
            }
            // With no catalogue yet, LoadAsync plays the stream after its load finishes.
            if (_catalogue is not null) PlayPendingStartup();
        }

        private void DeferredChannel(object sender, RoutedEventArgs e)
        {
            Loaded -= DeferredChannel;
            PlayPendingStartup();
        }

        private void PlayPendingStartup()
        {
            // Needs a waiting stream, a catalogue and an account. The stream is consumed before
            // the IsLoaded check, so a request reaching here while unloaded is dropped.
            if (_startupStream is not string stream
                || _catalogue is null || _account is null)
                return;
            _startupStream = null;
            if (!IsLoaded) return;
            IptvSection live = SectionOf(IptvKind.Live);
            // The channel is looked up only in its own category, skipping entries listed under All
            // or Favorites.
            IptvItem? channel = live.Items.FirstOrDefault(i =>
                i.Id == stream && i.CategoryId is not AllId and not FavoritesId);
            if (channel is null) return;

            // The rules pick which shown category to land on. A null result means none fits, and
            // nothing plays.
            string? home = Storage.StartupChannelRules.LandingCategory(
                channel.CategoryId,
                live.ShownCategories.Select(c => c.Id).ToList(), AllId);
            if (home is null) return;

            // The shelf is switched to the landing category before the player opens, so closing it
            // returns there.
            _tab = IptvKind.Live;
            _selected[IptvKind.Live] = home;
            Render();
            PlayChannel(channel, home);
        }

        // Remember where the player was closed so the shelf comes back to it.
        private void OnLiveClosed(IptvItem channel, string categoryId)
        {
            // Only records state. The next RestoreChannel, run from OnLoaded, does the rendering
            // and scrolling.
            _tab = IptvKind.Live;
            _selected[IptvKind.Live] = categoryId;
            _restoreChannelId = channel.Id;
        }

        // Scroll the card we left back into view and focus it.
        private void RestoreChannel()
        {
            string? channel = _restoreChannelId;
            if (channel is null || _catalogue is null) return;

            // Renders first so the shelf shows the category OnLiveClosed selected. If the card is
            // not found, the id stays for a later try, for example after a load.
            Render();
            int index = Items.FindIndex(o => o is ViewModels.CardVM c && c.FitArtwork
                && IptvIds.Parse(c.Item.ImdbId)?.Id == channel);
            if (index < 0) return;

            _restoreChannelId = null;
            // The first dispatch waits for layout so the grid exists. The nested one waits again
            // until scrolling has realized the card's container.
            Dispatcher.BeginInvoke(() =>
            {
                Helpers.VirtualizingPosterGrid? paged = FindChild<Helpers.VirtualizingPosterGrid>(CardsHost);
                if (paged is null) return;
                paged.ScrollIndexIntoView(index);
                // Once the row is realized, focus the card's button.
                Dispatcher.BeginInvoke(() =>
                {
                    if (CardsHost.ItemContainerGenerator.ContainerFromIndex(index)
                        is DependencyObject c
                        && FindChild<Button>(c) is { } cardButton)
                        Input.Keyboard.Focus(cardButton);
                }, System.Windows.Threading.DispatcherPriority.Loaded);
            }, System.Windows.Threading.DispatcherPriority.Loaded);
        }

        private static T? FindChild<T>(DependencyObject root) where T : DependencyObject
        {
            // Depth-first search in child order that returns the first match. The root itself is
            // never tested.
            for (int i = 0; i < Media.VisualTreeHelper.GetChildrenCount(root); i++)
            {
                DependencyObject child = Media.VisualTreeHelper.GetChild(root, i);
                if (child is T hit) return hit;
                if (FindChild<T>(child) is { } deeper) return deeper;
            }
            return null;
        }

        private static (int Version, bool Open) ArrangementState =>
            (IptvArrangeStore.Version, IptvArrangeStore.LocksOpen);

        private void OnCategorySelected(object sender, SelectionChangedEventArgs e)
        {
            // Selection changes made by Render are ignored here.
            if (_suppressPick) return;
            if (CategoryList.SelectedItem is not IptvCategoryRow row) return;
            // The locked chip asks for the PIN and puts the shelf back.
            if (row.Id == LockedChipId)
            {
                // Render selects the chip for the current category again, so the locked chip never
                // stays selected.
                Render();
                Helpers.Nav.AskPin(PinPurpose.Unlock);
                return;
            }
            _selected[_tab] = row.Id;
            Render();
        }

        // ------------------------------------------------- coming back in sync

        private void OnFavoriteChanged(string id, bool isFavorite)
        {
            // Ids that are not IPTV ids are ignored. Matching cards flip their star, and Render
            // refills the shelf if Favorites is showing.
            if (!IptvIds.IsIptvId(id)) return;
            foreach (ViewModels.CardVM card in Cards().Where(c => c.Item.ImdbId == id))
                card.IsFavorite = isFavorite;
            if (_catalogue is not null) Render(favoritesChanged: true);
        }

        private void SyncFavorites()
        {
            // A full resync on load, since star changes made while unloaded raised no handler
            // here.
            var starred = new HashSet<string>(FavoritesStore.Ids);
            foreach (ViewModels.CardVM card in Cards())
                card.IsFavorite = starred.Contains(card.Item.ImdbId);
        }

        private void OnWatchChanged()
        {
            // Also runs on load, so watched progress that changed while away is caught up.
            foreach (ViewModels.CardVM card in Cards())
                card.Watched = WatchStore.FractionFor(card.Item.ImdbId);
        }

        private IEnumerable<ViewModels.CardVM> Cards() => Items.OfType<ViewModels.CardVM>();

        // ------------------------------------------------------------ add form

        private enum FormKind { Xtream, M3u, File }

        private void OnXtreamKind(object sender, RoutedEventArgs e)
        { SetFormKind(FormKind.Xtream); }

        private void OnM3uKind(object sender, RoutedEventArgs e)
        { SetFormKind(FormKind.M3u); }

        private void OnFileKind(object sender, RoutedEventArgs e)
        { SetFormKind(FormKind.File); }

        private void SetFormKind(FormKind kind)
        {
            // Repaints right away, which also hides any error left from the previous kind.
            _formKind = kind;
            PaintFormKind();
        }

        private void PaintFormKind()
        {
            // Tag "on" highlights the chosen kind, and only that kind's fields are visible.
            XtreamKindButton.Tag = _formKind == FormKind.Xtream ? "on" : null;
            M3uKindButton.Tag = _formKind == FormKind.M3u ? "on" : null;
            FileKindButton.Tag = _formKind == FormKind.File ? "on" : null;
            XtreamFields.Visibility = _formKind == FormKind.Xtream
                ? Visibility.Visible : Visibility.Collapsed;
            M3uFields.Visibility = _formKind == FormKind.M3u
                ? Visibility.Visible : Visibility.Collapsed;
            FileFields.Visibility = _formKind == FormKind.File
                ? Visibility.Visible : Visibility.Collapsed;
            FormError.Visibility = Visibility.Collapsed;
        }

        private async void OnPickFile(object sender, RoutedEventArgs e)
        {
            // Ignored while a check or read is running. A null path leaves the form as it was.
            if (_checking) return;
            string? path = IptvFileReport.Choose(Window.GetWindow(this));
            if (path is null) return;

            // The previous file's account is cleared before the read, so a failed read leaves none
            // behind.
            _pickedFile = null;
            PickedFileText.Text = Path.GetFileName(path);
            FileReportHost.Content = null;
            FormError.Visibility = Visibility.Collapsed;
            SetChecking(true, IptvFileStrings.Ui.Reading);
            try
            {
                IptvFilePicked file = await IptvFileReport.ReadAsync(path, "");
                // A report and an error can both come back. _pickedFile then takes whatever
                // account the read produced, possibly null, which ConnectAsync reports as no file.
                if (file.Report is { } read) FileReportHost.Content = IptvFileReport.Build(read, this);
                if (file.Error is { } stop) ShowFormError(stop);
                _pickedFile = file.Account;
            }
            finally { SetChecking(false); }
        }

        private void OnFieldKeyDown(object sender, Input.KeyEventArgs e)
        {
            // Enter in any form field submits the form, and marking it handled stops further
            // processing of the key.
            if (e.Key != Input.Key.Enter) return;
            e.Handled = true;
            _ = ConnectAsync();
        }

        private void OnConnect(object sender, RoutedEventArgs e) => _ = ConnectAsync();

        private async Task ConnectAsync()
        {
            // The _checking flag stops a second submit while one is running.
            if (_checking) return;
            if (_formKind == FormKind.File && _pickedFile is null)
            {
                ShowFormError(IptvFileStrings.Ui.NoFile);
                return;
            }

            // The Xtream and M3U builders give null for incomplete input, which is reported as
            // missing fields.
            IptvAccount? built = _formKind switch
            {
                FormKind.Xtream => IptvAccount.XtreamFromInput(ServerBox.Text,
                    UserBox.Text, PasswordBox.Password),
                FormKind.M3u => IptvAccount.M3uFromInput(M3uBox.Text),
                _ => _pickedFile,
            };
            if (built is null)
            {
                ShowFormError(Localized.Ui.IptvFillEveryField);
                return;
            }

            (string label, IptvNameProblem problem) =
                IptvAccountName.Check(NameBox.Text, IptvStore.Accounts,
                    IptvAccountList.Id(built));
            // A name problem is shown beside the name box, and focus moves there so it can be
            // corrected.
            if (problem is not IptvNameProblem.None)
            {
                NameError.Text = IptvAccountStrings.Ui.NameProblem(problem);
                NameError.Visibility = Visibility.Visible;
                NameBox.Focus();
                return;
            }
            // Refuses the account when the stored list cannot take it.
            if (!IptvStore.List.CanAdd(built))
            {
                ShowFormError(IptvAccountStrings.Ui.Limit);
                return;
            }

            // The account is stored under the checked label.
            built = built with { Name = label };
            SetChecking(true);
            FormError.Visibility = Visibility.Collapsed;

            // The account is loaded with a forced reload before it is stored, so only an account
            // that loads is added. On failure, the fields keep their input for correction.
            try
            {
                await IptvRepository.LoadAsync(built, reload: true);
                PasswordBox.Clear();
                NameBox.Clear();
                ClearPickedFile();
                IptvStore.AddAccount(built);
                // In add mode the view leaves once the account is added.
                if (_adding) Helpers.Nav.Back();
            }
            catch (IptvException ex)
            {
                ShowFormError(FailureText(ex.Failure));
            }
            finally { SetChecking(false); }
        }

        private void OnNameChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // Editing the name hides a stale name error.
            NameError.Visibility = Visibility.Collapsed;
        }

        private void ShowFormError(string text)
        {
            FormErrorText.Text = text;
            FormError.Visibility = Visibility.Visible;
        }

        // A picked file must not outlive the account it was added as.
        private void ClearPickedFile()
        {
            _pickedFile = null;
            PickedFileText.Text = "";
            FileReportHost.Content = null;
        }

        /// <summary>
        /// Busy flag shared by connecting and reading a file. Both entry points return early while
        /// it is set.
        /// </summary>
        private bool _checking;

        /// <summary>
        /// Disables both buttons while busy. The label defaults to the checking text, and the ring
        /// and label show only while busy.
        /// </summary>
        private void SetChecking(bool on, string? label = null)
        {
            _checking = on;
            ConnectButton.IsEnabled = !on;
            // A picked file must not change under the request in flight
            PickFileButton.IsEnabled = !on;
            CheckingLabel.Text = label ?? Localized.Ui.IptvChecking;
            CheckingRing.Visibility = on ? Visibility.Visible : Visibility.Collapsed;
            CheckingLabel.Visibility = on ? Visibility.Visible : Visibility.Collapsed;
        }

        // A row in the account list.
        private sealed record AccountPick(string Name, IptvAccount Account);
    }
}
