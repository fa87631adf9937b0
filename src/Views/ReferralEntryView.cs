namespace Renteno.Views;

using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Input;

using Renteno.Config;
using Renteno.Network;
using Renteno.Referral;

/// <summary>
/// The referral overlay's body: a prompt + 6-digit code, submit or skip, a
/// neutral line for the result.
///
/// A successful entry closes after a visible success hold (1.6s).
/// </summary>
public partial class ReferralEntryView : UserControl
{
    /// <summary>
    /// Long enough for the success line to be read before the overlay closes.
    /// </summary>
    private static readonly TimeSpan SuccessHold = TimeSpan.FromSeconds(1.6);

    private readonly Action<bool> _finish;
    private bool _busy;
    private bool _done;

    public ReferralEntryView(bool firstLaunch, Action<bool> finish)
    {
        InitializeComponent();
        _finish = finish;

        var s = ReferralStrings.Ui;
        ReferralTitle.Text = firstLaunch ? s.PromptTitle : s.EnterCode;
        ReferralBody.Text = s.PromptBody;
        SubmitLabel.Text = s.Submit;
        ReferralSkip.Content = firstLaunch ? s.Skip : Localized.Ui.Cancel;
        AutomationProperties.SetName(ReferralCodeBox, s.EnterCode);
        AutomationProperties.SetName(ReferralSubmit, s.Submit);

        DataObject.AddPastingHandler(ReferralCodeBox, OnPaste);
        PreviewKeyDown += OnKey;
        Loaded += (_, _) => Dispatcher.BeginInvoke(new Func<IInputElement?>(
            () => Keyboard.Focus(ReferralCodeBox)), System.Windows.Threading.DispatcherPriority.Input);
    }

    /// <summary>Cancels the entry.</summary>
    public void Cancel() => Finish(false);

    private void OnKey(object sender, KeyEventArgs e)
    {
        if (e.Key != Key.Escape) return;
        e.Handled = true;
        // While a request runs, Escape is swallowed, so the view is not closed before its result
        // arrives.
        if (!_busy) Finish(false);          // BUSY: swallow — finishing would close under the request
    }

    /// <summary>Enter in the code field submits when the code is complete.</summary>
    private void OnCodeKeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key != Key.Return) return;
        e.Handled = true;
        // The button's enabled state doubles as the complete-code check, so Enter and a click
        // behave the same.
        if (ReferralSubmit.IsEnabled) _ = SubmitAsync();
    }

    private void OnCodeText(object sender, TextCompositionEventArgs e)
    {
        // ReferralRules.DigitsOnly is THE character-set gate.
        e.Handled = e.Text.Length == 0
            || ReferralRules.DigitsOnly(e.Text, 6).Length != e.Text.Length;
    }

    /// <summary>
    /// Paste carries NON-DIGITS: a caller that filters only typed text lets a
    /// pasted clipboard skip it. Cancel the DataObject paste and splice the
    /// digits back by hand at the paste position.
    /// </summary>
    private void OnPaste(object sender, DataObjectPastingEventArgs e)
    {
        e.CancelCommand();
        if (e.DataObject.GetData(DataFormats.UnicodeText) is not string pasted) return;
        var box = ReferralCodeBox;
        var src = box.Text;
        // The paste replaces the current selection, so selecting all and pasting swaps the whole
        // code.
        string merged = src[..box.SelectionStart] + pasted
                        + src[(box.SelectionStart + box.SelectionLength)..];
        // Non-digits are stripped and the result is capped at 6, for example "12-34 56" giving
        // "123456".
        box.Text = ReferralRules.DigitsOnly(merged, 6);
        box.CaretIndex = box.Text.Length;
    }

    private void OnCodeChanged(object sender, TextChangedEventArgs e)
    {
        // Belt-and-braces: re-filter in case anything bypassed the text input
        // pipeline (an IME composition, a programmatic Text set), reset the error
        // line on typing — but never hide a success text.
        string digits = ReferralRules.DigitsOnly(ReferralCodeBox.Text, 6);
        if (digits != ReferralCodeBox.Text)
        {
            // Setting Text raises this handler again with the clean value, which then updates the
            // button; hence the early return.
            ReferralCodeBox.Text = digits;
            ReferralCodeBox.CaretIndex = digits.Length;
            return;
        }
        // No binding drives this — IsEnabled is set by hand.
        ReferralSubmit.IsEnabled = !_busy && ReferralRules.IsCodeFormat(digits);
        if (ReferralError.Visibility == Visibility.Visible && !_done)
            ReferralError.Visibility = Visibility.Collapsed;
    }

    private void OnSubmit(object sender, RoutedEventArgs e) => _ = SubmitAsync();

    private void OnSkip(object sender, RoutedEventArgs e)
    {
        if (!_busy) Finish(false);
    }

    private async Task SubmitAsync()
    {
        string code = ReferralCodeBox.Text;
        if (_busy || _done || !ReferralRules.IsCodeFormat(code)) return;
        _busy = true;
        ReferralSubmit.IsEnabled = false;
        ReferralCodeBox.IsReadOnly = true;

        var err = await ReferralClient.EnterAsync(code);
        _busy = false;
        ReferralCodeBox.IsReadOnly = false;
        // Escape cannot finish while busy, but Skip or Cancel from the host can; either way
        // nothing is shown on a closed view.
        if (_done) return;                  // Escape won the race — never set a line on a closed view

        if (err is null)
        {
            // Setting _done first blocks Escape, Skip and a second submit during the success hold.
            _done = true;
            ReferralError.SetResourceReference(TextBlock.ForegroundProperty, "Aura.Ink");  // success uses text ink, no added accent
            ShowLine(ReferralStrings.Ui.Saved);
            ReferralSubmit.IsEnabled = false;
            await Task.Delay(SuccessHold);
            // _finish is called directly, since Finish would return early with _done already set.
            _finish(true);                  // closes the overlay
            return;
        }

        ShowLine(ReferralStrings.Ui.Error(err.Value));
        // After a failure the button follows the code as it now stands, because edits were blocked
        // only during the request.
        ReferralSubmit.IsEnabled = ReferralRules.IsCodeFormat(ReferralCodeBox.Text);
        ReferralCodeBox.SelectAll();        // the code stays editable; retyping replaces it
        Keyboard.Focus(ReferralCodeBox);
    }

    private void ShowLine(string text)
    {
        ReferralError.Text = text;
        ReferralError.Visibility = Visibility.Visible;
        AutomationProperties.SetName(ReferralError, text);   // updates carry the result
    }

    private void Finish(bool ok)
    {
        if (_done) return;                  // no double-close from sequential handlers
        _done = true;
        _finish(ok);
    }
}
