using System.Threading.Tasks;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Shapes;
using System.Windows.Threading;

using Renteno.Config;
using Renteno.Helpers;
using Renteno.Storage;

namespace Renteno.Views;

/// <summary>
/// PIN pad — four digits, type-to-fill with auto-submit.
///
/// Everything the PIN pad does is driven by `PreviewTextInput` + `PreviewKeyDown`
/// on the control itself, so it works whether or not any child moves focus.
/// </summary>
public partial class PinEntryView : UserControl
{
    /// <summary>
    /// Current is asked only for purposes that check the existing PIN first; New and Confirm always
    /// run as a pair, and a mismatch or refused server submit falls back to New.
    /// </summary>
    private enum Step { Current, New, Confirm }

    private readonly Ellipse[] _dots;
    private Step _step;
    private bool _busy;
    private bool _done;
    private readonly PinPurpose _purpose;
    private readonly NavDestination? _target;
    private readonly string _failure;
    private readonly System.Action<bool> _finish;
    private readonly System.Func<string, Task<bool>>? _submit;

    /// <summary>
    /// A server PIN starts at New, since that purpose is not in the current-PIN branch, and with a
    /// submit delegate set the Confirm step hands the PIN to it instead of MenuLock.
    /// </summary>
    public PinEntryView(System.Func<string, Task<bool>> submit, string hint, string failure,
                        System.Action<bool> finish)
        : this(PinPurpose.NewPinForServer, finish)
    {
        _submit = submit;
        _failure = failure;
        PinHint.Text = hint;
        PinHint.Visibility = Visibility.Visible;
    }
    public PinEntryView(PinPurpose purpose, System.Action<bool> finish,
                        NavDestination? target = null,
                        bool skipCurrentPin = false)
    {
        InitializeComponent();
        _purpose = purpose; _target = target; _finish = finish;
        _dots = new[] { PinDot1, PinDot2, PinDot3, PinDot4 };
        PinCancel.Content = Localized.Ui.Cancel;
        // These purposes start at the new PIN; every other one takes the current PIN first.
        _step = (purpose is PinPurpose.SetAndLock or PinPurpose.SetPin or PinPurpose.NewPinForServer
                          or PinPurpose.ChangeNoVerify or PinPurpose.RemoveNoVerify
                 || (skipCurrentPin && purpose == PinPurpose.Change))
            ? Step.New : Step.Current;
        ShowStep();
        // An already running wait is shown at once, so the pad never opens looking ready while
        // MenuLock is still refusing attempts.
        if (_step == Step.Current && MenuLock.PinWaitSeconds > 0) ShowWrongPin();

        // Focusable so the control takes the keyboard the instant the overlay shows it.
        Focusable = true;
        Loaded += (_, _) => Focus();
        // The timer's Tick closure holds this view, so it is stopped when the pad leaves the tree.
        Unloaded += (_, _) => _waitTicker?.Stop();
        PreviewKeyDown += OnKey;
        PreviewTextInput += OnText;
    }

    /// <summary>The row's wait-time timer — pointless to keep ticking once the pad is gone.</summary>
    private DispatcherTimer? _waitTicker;

    /// <summary>Cancels the pad.</summary>
    public void Cancel() => Finish(false);

    // ------------------------------------------------------------------ input

    private void OnKey(object sender, KeyEventArgs e)
    {
        // Only Back and Escape are handled here; other keys stay unhandled so the digits still
        // reach PreviewTextInput.
        if (e.Key == Key.Back) Backspace();
        else if (e.Key == Key.Escape) { Finish(false); }
        else return;
        e.Handled = true;
    }

    private void OnText(object sender, TextCompositionEventArgs e)
    {
        foreach (char c in e.Text)
            if (c is >= '0' and <= '9') Type(c);
        // Marked handled even when nothing was typed, so no non-digit text reaches a child.
        e.Handled = true;
    }

    private void OnDigitKey(object sender, RoutedEventArgs e)
    {
        if (sender is Button { Tag: string digit } && digit.Length == 1) Type(digit[0]);
        // The keypad buttons are not focusable, and focus is taken back so typing keeps reaching
        // this control after a click.
        Focus();
    }

    private void OnBackspace(object sender, RoutedEventArgs e) { Backspace(); Focus(); }
    private void OnCancel(object sender, RoutedEventArgs e) => Finish(false);
    private void OnScrimClick(object sender, MouseButtonEventArgs e) => Finish(false);

    /// <summary>The card keeps the scrim from seeing the click, and the focus.</summary>
    private void OnCardClick(object sender, MouseButtonEventArgs e)
    {
        // Handled so the scrim's MouseLeftButtonDown, which cancels, never sees a click inside the
        // card.
        e.Handled = true;
        Focus();
    }

    // ------------------------------------------------------------------- logic

    private void Type(char digit)
    {
        // The length guard keeps extra keystrokes from arriving before the submit; while a server
        // request runs (_busy), input is dropped.
        if (_done || _busy || _typed.Length >= 4) return;
        _typed += digit;
        HideError();
        PaintDots();
        // Auto-submit fires on exactly the fourth digit; the buffer is cleared inside Submit
        // before any outcome is shown.
        if (_typed.Length == 4) Submit();
    }

    private void Backspace()
    {
        if (_done || _busy || _typed.Length == 0) return;
        _typed = _typed[..^1];
        PaintDots();
    }

    private string _typed = "";
    private string _newPin = "";

    private void Submit()
    {
        string pin = _typed;
        // Cleared first, so every branch below, including a wrong PIN, restarts with empty dots.
        _typed = "";

        switch (_step)
        {
            case Step.Current:
                if (_purpose == PinPurpose.Unlock)
                {
                    if (MenuLock.Unlock(pin)) Finish(true); else ShowWrongPin();
                }
                else if (_purpose == PinPurpose.Remove)
                {
                    if (MenuLock.Remove(pin)) Finish(true); else ShowWrongPin();
                }
                else if (_purpose == PinPurpose.Verify)
                {
                    if (MenuLock.Verify(pin)) Finish(true); else ShowWrongPin();
                }
                else if (_purpose == PinPurpose.UnlockItem)
                {
                    // The same current-PIN gate as the global lock, but for one item.
                    if (_target is { } dest && MenuLock.UnlockItem(dest, pin)) Finish(true);
                    else ShowWrongPin();
                }
                else if (MenuLock.Verify(pin))
                {
                    _step = Step.New;
                    ShowStep();
                }
                else ShowWrongPin();
                break;
            case Step.New:
                _newPin = pin;
                _step = Step.Confirm;
                ShowStep();
                break;
            case Step.Confirm:
                if (pin != _newPin)
                {
                    // On a mismatch both entries are dropped and the user must type the new PIN
                    // twice again.
                    _newPin = "";
                    _step = Step.New;
                    ShowStep(Localized.Ui.PinMismatch);
                    break;
                }
                if (_submit is not null)
                {
                    // Not awaited; the result is handled in SubmitToServerAsync, and _busy blocks
                    // input meanwhile.
                    _ = SubmitToServerAsync(pin);
                    break;
                }
                // The new PIN is proven by typing it twice.
                {
                    bool ok = _purpose switch
                    {
                        PinPurpose.SetAndLock => _target is { } dest && MenuLock.SetPinAndLock(pin, dest),
                        PinPurpose.SetPin => MenuLock.SetPin(pin),
                        PinPurpose.RemoveNoVerify => MenuLock.RemoveGranted(),
                        _ => MenuLock.ChangePin(pin),
                    };
                    if (ok) Finish(true);
                    else Finish(false);
                }
                break;
        }
    }

    /// <summary>
    /// A server PIN: confirmed twice like a fresh one, then handed to the caller's
    /// submit; a refusal shows the caller's failure text and asks for a new PIN again.
    /// </summary>
    private async Task SubmitToServerAsync(string pin)
    {
        _busy = true;
        PinDots.Opacity = 0.5;     // inert while the request runs
        bool ok = await _submit!(pin);
        _busy = false;
        PinDots.Opacity = 1;
        // Cancel may have closed the pad during the await; a late result must not call finish a
        // second time.
        if (_done) return;
        if (ok) Finish(true);
        else
        {
            _newPin = "";
            _step = Step.New;
            ShowStep(_failure);
        }
    }

    private void ShowStep(string? error = null)
    {
        PinPrompt.Text = _step switch
        {
            Step.Current => Localized.Ui.PinEnter,
            Step.New => Localized.Ui.PinEnterNew,
            _ => Localized.Ui.PinConfirm,
        };
        if (error is null) HideError(); else
        {
            PinError.Text = error;
            PinError.Visibility = Visibility.Visible;
        }
        PaintDots();
    }

    private void HideError() => PinError.Visibility = Visibility.Collapsed;

    /// <summary>
    /// A wrong PIN, or the wait still imposed after one. The wait is counted down
    /// each second, and the error line is hidden once it runs out.
    /// </summary>
    private void ShowWrongPin()
    {
        int waiting = MenuLock.PinWaitSeconds;
        // With no wait imposed, a plain wrong-PIN message is shown and no timer starts.
        if (waiting <= 0) { ShowStep(Localized.Ui.PinWrong); return; }

        ShowStep(WaitText(waiting));
        // One timer is reused across repeated wrong tries; Start on a running timer just keeps it
        // going.
        if (_waitTicker is null)
        {
            _waitTicker = new DispatcherTimer { Interval = System.TimeSpan.FromSeconds(1) };
            _waitTicker.Tick += (_, _) =>
            {
                int s = MenuLock.PinWaitSeconds;
                // The countdown stops once the pad is closed, the step has moved on, or the wait
                // is over.
                if (_done || _step != Step.Current || s <= 0)
                {
                    _waitTicker.Stop();
                    // The expired wait text is hidden only while the current-PIN prompt is still
                    // showing.
                    if (!_done && _step == Step.Current) HideError();
                    return;
                }
                PinError.Text = WaitText(s);
            };
        }
        _waitTicker.Start();
    }

    private static string WaitText(int seconds) =>
        $"{Localized.Ui.TryLater} ({seconds} s)";

    /// <summary>
    /// Fills/empties the dots and reports how many digits are typed as the
    /// prompt's item status.
    /// </summary>
    private void PaintDots()
    {
        // Screen readers get the progress as, for example, 2/4, since the dots carry no text.
        AutomationProperties.SetItemStatus(PinPrompt, $"{_typed.Length}/4");
        _dotGlow ??= new DropShadowEffect
        {
            Color = (Color)FindResource("BrandEndColor"),
            BlurRadius = 12, ShadowDepth = 0, Opacity = 0.8,
        };
        for (int i = 0; i < _dots.Length; i++)
        {
            if (i < _typed.Length)
            {
                _dots[i].Fill = (Brush)FindResource("BrandGradient");
                _dots[i].Stroke = null;
                _dots[i].Effect = _dotGlow;
            }
            else
            {
                // Empty dots use resource references, so they follow a theme swap; filled dots
                // take a one-time resource lookup.
                _dots[i].SetResourceReference(Shape.FillProperty, "Aura.Chip");
                _dots[i].SetResourceReference(Shape.StrokeProperty, "Aura.Ink3");
                _dots[i].Effect = null;
            }
        }
    }
    // Cached, not built per PaintDots call.
    private DropShadowEffect? _dotGlow;

    private void Finish(bool ok)
    {
        // Every close path runs through here, so _finish is called at most once.
        if (_done) return;   // after a successful step, a cancel key must not re-run
        _done = true;
        _finish(ok);
    }
}
