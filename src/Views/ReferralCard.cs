using System.Globalization;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Interop;
using Renteno.Config;
using Renteno.Helpers;
using Renteno.Network;
using Renteno.Referral;

namespace Renteno.Views;

/// <summary>
/// The referral section as an inline card: a REFERRAL header, then either "Get a referral code" (no code
/// yet) or the code with Copy, Share and Change PIN, and, while the entry is open, entering a friend's code.
/// </summary>
public partial class ReferralCard : UserControl
{
    /// <summary>The last action's outcome (Copied, PIN changed), shown under the rows.</summary>
    private string? _note;

    public ReferralCard()
    {
        InitializeComponent();
        Header.Text = ReferralStrings.Ui.Header.ToUpper(CultureInfo.CurrentUICulture);
        Loaded += (_, _) =>
        {
            ReferralClient.Changed += OnReferralChanged;
            ReferralClient.EnsureStatus();
            Build();
        };
        Unloaded += (_, _) => ReferralClient.Changed -= OnReferralChanged;
    }

    /// <summary>Changed is raised on the refreshing thread, so the rebuild goes to the UI thread.</summary>
    private void OnReferralChanged() => Dispatcher.BeginInvoke(Build);

    private void Build()
    {
        Rows.Children.Clear();
        ReferralStrings s = ReferralStrings.Ui;
        ReferralStatus? status = ReferralClient.Status;

        if (status is null)
            AddLine(ReferralClient.LastRefreshFailed ? s.LoadFailed : s.Loading, null, null);
        else if (status.Code is not { } code)
            AddRow(s.GetCode, s.GetCodeHint, AuraIconPaths.Gift,
                () => AskPin(async pin => await ReferralClient.ClaimAsync(pin) is not null, s.ClaimFailed, null));
        else
        {
            AddLine(code, s.YourCode, AuraIconPaths.Gift);
            AddRow(s.Copy, null, AuraIconPaths.Copy, () => { Clipboard.SetText(code); Note(s.Copied); });
            AddRow(s.Share, null, AuraIconPaths.Share, () => WindowsShare.Share(
                new WindowInteropHelper(Window.GetWindow(this)).Handle, s.ShareTitle, string.Format(s.ShareText, code)));
            AddRow(s.ChangePin, s.ChangePinHint, AuraIconPaths.Key,
                () => AskPin(ReferralClient.SetPinAsync, s.ClaimFailed, s.PinChanged));
        }

        if (status?.EntryState == "open")
            AddRow(s.EnterCode, status.WindowEndsAt is { } end ? string.Format(s.EnterCodeHint, end.LocalDateTime.ToShortDateString()) : null,
                AuraIconPaths.Ticket, () =>
                {
                    Action? close = null;
                    close = Nav.Overlay(new ReferralEntryView(firstLaunch: false, _ => close()));
                });
        else if (status?.EntryState == "entered")
            AddLine(s.Entered, null, null);

        if (_note is not null) AddLine(_note, null, null);
    }

    /// <summary>The server PIN pad over the window; a refused submit shows <paramref name="failure"/> in the pad.</summary>
    private void AskPin(Func<string, Task<bool>> submit, string failure, string? done)
    {
        Action? close = null;
        close = Nav.Overlay(new PinEntryView(submit, ReferralStrings.Ui.PinHint, failure, ok =>
        {
            close();
            if (ok && done is not null) Note(done);
        }), sheet: false);
    }

    private void Note(string text)
    {
        _note = text;
        Build();
    }

    private void AddRow(string label, string? hint, string icon, Action onClick)
    {
        Button button = new() { Style = (Style)FindResource("SettingsActionRow"), Content = RowGrid(label, hint, icon) };
        AutomationProperties.SetName(button, label);
        button.Click += (_, _) => onClick();
        Add(button);
    }

    /// <summary>A line that does nothing when clicked, padded as a row so the labels line up.</summary>
    private void AddLine(string label, string? hint, string? icon) =>
        Add(new Border { Padding = new Thickness(12, 10, 12, 10), Child = RowGrid(label, hint, icon) });

    private void Add(UIElement row)
    {
        if (Rows.Children.Count > 0) Rows.Children.Add(AuraParts.Hairline());
        Rows.Children.Add(row);
    }

    private static Grid RowGrid(string label, string? hint, string? icon)
    {
        Grid grid = new() { Margin = new Thickness(10, 0, 10, 0) };
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        if (icon is not null) grid.Children.Add(AuraParts.IconTile(icon));
        StackPanel labels = AuraParts.LabelStack(label, hint, FontWeights.Medium);
        Grid.SetColumn(labels, 1);
        grid.Children.Add(labels);
        return grid;
    }
}
