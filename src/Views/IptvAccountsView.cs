using Renteno.Config;
using Renteno.Helpers;
using Renteno.Iptv;
using Renteno.Storage;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace Renteno.Views
{
    /// <summary>
    /// The IPTV account list. The active account is marked by a check. Each row can make its
    /// account active, rename it, or remove it; removal asks for a second tap first.
    /// </summary>
    public partial class IptvAccountsView : UserControl
    {
        /// <summary>How long a removal waits for its confirming tap.</summary>
        static readonly TimeSpan RemoveArmedFor = TimeSpan.FromSeconds(4);

        string? _armedId;
        string? _renamingId;
        TextBox? _renameBox;
        string? _renameDraft;
        string? _renameError;

        /// <summary>Fires once, redrawing the list a few seconds after someone first asks.</summary>
        readonly DispatcherTimer _disarm = new() { Interval = RemoveArmedFor };

        /// <summary>Creates the view and draws the first version of the list.</summary>
        public IptvAccountsView()
        {
            InitializeComponent();
            var strings = IptvAccountStrings.Ui;
            TitleLabel.Text = strings.Accounts;
            HintLabel.Text = strings.AccountsHint;

            // One-shot. The tick stops its own timer, clears the armed row and redraws, so an
            // unconfirmed Remove chip goes back to its plain label after RemoveArmedFor (4 s).
            _disarm.Tick += (_, _) => { _disarm.Stop(); _armedId = null; Build(); };
            // The view subscribes only while loaded, and Unloaded undoes this. Otherwise the
            // store's event would keep redrawing a detached view, and a pending disarm tick could
            // fire after the view is gone.
            // A row still armed when the view comes back gets its disarm timer again.
            Loaded += (_, _) => { IptvStore.Changed += OnStoreChanged; if (_armedId != null) _disarm.Start(); Build(); };
            Unloaded += (_, _) => { IptvStore.Changed -= OnStoreChanged; _disarm.Stop(); };
        }

        /// <summary>Redraws because the saved list changed, keeping the keyboard focus.</summary>
        void OnStoreChanged()
        {
            // The name is taken before Build, because Build throws away every element. Row
            // controls are named by index, so focus returns to the same position, not necessarily
            // the same account. Find only matches buttons, so a focused rename box is not restored
            // here.
            var focused = (Keyboard.FocusedElement as FrameworkElement)?.Name;
            Build();
            if (!string.IsNullOrEmpty(focused)) Find(focused)?.Focus();
        }

        /// <summary>Finds a button by name anywhere in the row list, or none.</summary>
        Button? Find(string name) => AccountRows.Children
            .OfType<Grid>().SelectMany(g => g.Children.OfType<FrameworkElement>())
            .SelectMany(e => e is Panel p ? p.Children.OfType<FrameworkElement>() : new FrameworkElement[] { e })
            .Concat(AccountRows.Children.OfType<Button>())
            .OfType<Button>().FirstOrDefault(b => b.Name == name);

        /// <summary>Draws every account as a row, the active one marked, then the add row.</summary>
        void Build()
        {
            // An open editor's typed text is kept as its draft, so the redraw puts it back.
            if (_renameBox != null) _renameDraft = _renameBox.Text;
            AccountRows.Children.Clear();
            var accounts = IptvStore.Accounts;
            var activeId = IptvStore.List.ActiveId;

            for (var index = 0; index < accounts.Count; index++)
            {
                // Hairlines go between accounts only, never above the first row.
                if (index > 0) AccountRows.Children.Add(AuraParts.Hairline());
                var account = accounts[index];
                AddRow(account, index, IptvAccountList.Id(account) == activeId);
            }
            // The add row is separated from the last account by a hairline.
            if (accounts.Count > 0) AccountRows.Children.Add(AuraParts.Hairline());
            AddAddRow();
        }

        /// <summary>Adds one account row, or its own editor while that account is being renamed.</summary>
        void AddRow(IptvAccount account, int index, bool active)
        {
            var strings = IptvAccountStrings.Ui;
            var id = IptvAccountList.Id(account);

            var grid = new Grid();
            grid.ColumnDefinitions.Add(new() { Width = new(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new() { Width = GridLength.Auto });

            // While an account is being renamed, every Build draws the editor in place of its row.
            // Store redraws and disarm ticks therefore leave the editor open.
            if (_renamingId == id)
            {
                var box = new TextBox
                {
                    Name = "AccountRenameBox",
                    Text = _renameDraft ?? account.Name ?? "",
                    Height = 44,
                    Margin = new(10, 10, 12, 10),
                    Style = (Style)FindResource("IptvTextBox")
                };
                box.SetResourceReference(Control.BackgroundProperty, "Aura.Chip");
                AutomationProperties.SetName(box, strings.Rename);
                AutomationProperties.SetHelpText(box, strings.RenameHint);
                box.ToolTip = strings.RenameHint;
                // Enter commits in one press, rather than pressing the Save chip after it.
                box.KeyDown += (_, e) =>
                {
                    if (e.Key != Key.Enter) return;
                    e.Handled = true;
                    CommitRename(account);
                };
                grid.Children.Add(box);
                // Only the most recently drawn editor is read by CommitRename. Each Build replaces
                // this reference.
                _renameBox = box;

                var save = Chip("AccountSave_" + index, strings.Save, () => CommitRename(account));
                Grid.SetColumn(save, 1);
                grid.Children.Add(save);
                AccountRows.Children.Add(grid);

                // The reason is drawn as its own row under the editor, so it wraps to the full
                // width.
                if (_renameError is { } problem)
                {
                    AccountRows.Children.Add(new TextBlock
                    {
                        Name = "AccountRenameError",
                        Text = problem,
                        TextWrapping = TextWrapping.Wrap,
                        FontSize = (double)FindResource("Text.FieldError"),
                        FontWeight = FontWeights.Bold,
                        Margin = new(14, 0, 12, 10),
                        Foreground = (System.Windows.Media.Brush)FindResource("ErrorText")
                    });
                }

                // The schedule lands the caret and the selection after the visual tree is built.
                Dispatcher.BeginInvoke(new Action(() => { box.Focus(); box.SelectAll(); }), DispatcherPriority.Input);
                return;
            }

            var label = new Grid();
            label.ColumnDefinitions.Add(new() { Width = GridLength.Auto });
            label.ColumnDefinitions.Add(new() { Width = new(1, GridUnitType.Star) });
            label.Children.Add(AuraParts.IconTile(
                active ? "M5 12l5 5 9-10" : "M12 8.4a1.6 1.6 0 1 0 0 3.2 1.6 1.6 0 0 0 0-3.2zM8.2 6.2a5.4 5.4 0 0 0 0 7.6M15.8 6.2a5.4 5.4 0 0 1 0 7.6M5.4 3.4a9.4 9.4 0 0 0 0 13.2M18.6 3.4a9.4 9.4 0 0 1 0 13.2M12 13v7.5M9.5 20.5h5"));
            var stack = AuraParts.LabelStack(account.DisplayName, active ? strings.Active : KindHint(account),
                active ? FontWeights.ExtraBold : FontWeights.SemiBold);
            stack.Margin = new(12, 0, 8, 0);
            Grid.SetColumn(stack, 1);
            label.Children.Add(stack);

            // The whole row is the button that makes the account active.
            var select = new Button
            {
                Name = "Account_" + index,
                Content = label,
                Style = (Style)FindResource("SettingsActionRowTwoLine"),
                ToolTip = active ? null : strings.MakeActive
            };
            AutomationProperties.SetName(select, account.DisplayName);
            // An inactive row gets an empty status rather than none, so a status left over from a
            // previous state is overwritten.
            AutomationProperties.SetItemStatus(select, active ? "active" : "");
            select.Click += (_, _) => IptvStore.Activate(account);
            grid.Children.Add(select);

            var actions = new StackPanel { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Center };
            actions.Children.Add(Chip("AccountRename_" + index, strings.Rename, () => StartRename(id)));
            // Only the armed row shows the confirm label, and its tap then removes instead of
            // arming.
            var armed = _armedId == id;
            actions.Children.Add(Chip("AccountRemove_" + index,
                armed ? strings.RemoveConfirm : strings.Remove,
                () => OnRemove(account, id), danger: true));
            Grid.SetColumn(actions, 1);
            grid.Children.Add(actions);

            AccountRows.Children.Add(grid);
        }

        /// <summary>The one extra line a row carries beside the account's icon.</summary>
        static string KindHint(IptvAccount account) => account switch
        {
            XtreamAccount => "Xtream Codes",
            M3uFileAccount file => file.File,
            _ => "M3U"
        };

        /// <summary>Builds one fixed-size chip-styled action.</summary>
        Button Chip(string name, string text, Action onClick, bool danger = false)
        {
            var label = new TextBlock { Text = text };
            if (danger) label.SetResourceReference(TextBlock.ForegroundProperty, "DangerText");
            var button = new Button
            {
                Name = name,
                Content = label,
                Style = (Style)FindResource("Aura.ChipButton"),
                Margin = new(0, 0, 8, 0)
            };
            AutomationProperties.SetName(button, text);
            button.Click += (_, _) => onClick();
            return button;
        }

        /// <summary>The trailing add row, disabled once the list is full.</summary>
        void AddAddRow()
        {
            var strings = IptvAccountStrings.Ui;
            var grid = new Grid();
            grid.ColumnDefinitions.Add(new() { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new() { Width = new(1, GridUnitType.Star) });
            grid.Children.Add(AuraParts.IconTile(
                "M12 8.4a1.6 1.6 0 1 0 0 3.2 1.6 1.6 0 0 0 0-3.2zM8.2 6.2a5.4 5.4 0 0 0 0 7.6M15.8 6.2a5.4 5.4 0 0 1 0 7.6M5.4 3.4a9.4 9.4 0 0 0 0 13.2M18.6 3.4a9.4 9.4 0 0 1 0 13.2M12 13v7.5M9.5 20.5h5"));
            var full = IptvStore.List.IsFull;
            var stack = AuraParts.LabelStack(strings.AddAccount, full ? strings.Limit : null, FontWeights.SemiBold);
            stack.Margin = new(12, 0, 8, 0);
            Grid.SetColumn(stack, 1);
            grid.Children.Add(stack);

            var add = new Button
            {
                Name = "AccountAdd",
                Content = grid,
                Style = (Style)FindResource("SettingsActionRowTwoLine"),
                IsEnabled = !full
            };
            AutomationProperties.SetName(add,
                full ? strings.AddAccount + ". " + strings.Limit
                     : strings.AddAccount);
            add.Click += (_, _) => Nav.Push(new IptvView(true));

            AccountRows.Children.Add(add);
        }

        /// <summary>Removes an account on the second tap; the first tap only arms its chip.</summary>
        void OnRemove(IptvAccount account, string id)
        {
            // Stopping first gives every tap a full new window. A second tap on the same id
            // removes the account. A tap on a different row moves the arm to that row instead, so
            // at most one row is ever armed.
            _disarm.Stop();
            if (_armedId == id)
            {
                _armedId = null;
                // No Build here. The list is redrawn only through OnStoreChanged, if the store
                // raises Changed for the removal.
                IptvStore.RemoveAccount(account);
                return;
            }
            _armedId = id;
            _disarm.Start();
            Build();
            // Build replaced the tapped chip, so focus moves to the new chip in the same row. A
            // second keyboard press then confirms on that row.
            Find(FocusName(account))?.Focus();
        }

        /// <summary>The Remove chip name for an account's row.</summary>
        static string FocusName(IptvAccount account) =>
            "AccountRemove_" + IptvStore.Accounts.ToList().IndexOf(account);

        /// <summary>Opens the rename editor on one account and draws the list again.</summary>
        /// <param name="id">The <see cref="IptvAccountList.Id"/> of the account to rename.</param>
        void StartRename(string id)
        {
            // Starting a rename discards any draft and error left from another account's editor,
            // so only one editor exists at a time.
            _renamingId = id;
            _renameBox = null;
            _renameDraft = null;
            _renameError = null;
            Build();
        }

        /// <summary>
        /// Saves the open editor's text, or redraws it under an inline reason when the name is
        /// not accepted. Checks the name against the whole saved list.
        /// </summary>
        /// <param name="account">The account the editor belonged to.</param>
        void CommitRename(IptvAccount account)
        {
            // With no editor drawn, null text is passed to the check. The account's own id is
            // passed so its current name is not reported as a clash with itself.
            var (name, problem) = IptvAccountName.Check(_renameBox?.Text, IptvStore.Accounts,
                IptvAccountList.Id(account));
            if (problem != IptvNameProblem.None)
            {
                // The typed text is kept so that the redraw which shows the error does not put the
                // old name back.
                _renameDraft = _renameBox?.Text;
                _renameError = IptvAccountStrings.Ui.NameProblem(problem);
                Build();
                return;
            }
            _renamingId = null;
            _renameBox = null;
            _renameDraft = null;
            _renameError = null;
            // The check gives a name whenever it reports no problem. The editor state is cleared
            // before the store call, so a redraw triggered by the rename draws a normal row.
            IptvStore.Rename(account, name!);
        }

        /// <summary>
        /// Cancels an open rename on Escape, discarding the draft and showing the unchanged name.
        /// </summary>
        /// <returns>Whether the key was spent on cancelling the edit rather than leaving.</returns>
        internal bool TryCancelOnEscape()
        {
            // A false result leaves Escape to the caller, for example to leave the screen.
            if (_renamingId == null) return false;
            _renamingId = null;
            _renameBox = null;
            _renameDraft = null;
            _renameError = null;
            Build();
            return true;
        }
    }

    /// <summary>The outcome of picking an M3U file: the account, its report, or an error.</summary>
    public sealed record IptvFilePicked(M3uFileAccount Account, M3uReport? Report, string? Error);
}
