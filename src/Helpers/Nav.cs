using System.Windows;
using System.Windows.Controls;
using Renteno.Storage;
using Renteno.Views;

namespace Renteno.Helpers;

/// <summary>
/// The pages' way around the main window: a back stack shown in the window's page area, the PIN
/// pad over the window, and full screen. The main window attaches itself at start.
/// </summary>
public static class Nav
{
    /// <summary>The open destination's page first, the page on screen last.</summary>
    private static readonly List<FrameworkElement> Stack = [];
    private static ContentControl? _host;
    private static Action<NavDestination>? _select;
    private static Action<PinPurpose, NavDestination?>? _askPin;
    private static Action<bool>? _immersive;
    private static Func<FrameworkElement, bool, Action>? _overlay;

    /// <summary>Raised after the page on screen changed.</summary>
    internal static event Action? Changed;

    /// <summary>The page on screen, or null before the first page.</summary>
    public static FrameworkElement? Current => Stack.Count > 0 ? Stack[^1] : null;

    /// <summary>Called once by the main window with its page area and the parts only it can do.</summary>
    internal static void Attach(ContentControl host, Action<NavDestination> select,
                                Action<PinPurpose, NavDestination?> askPin, Action<bool> immersive,
                                Func<FrameworkElement, bool, Action> overlay)
    {
        _overlay = overlay;
        _host = host;
        _select = select;
        _askPin = askPin;
        _immersive = immersive;
    }

    /// <summary>Starts a new stack with <paramref name="root"/>, as when a rail destination is chosen.</summary>
    internal static void Open(FrameworkElement root)
    {
        Stack.Clear();
        Push(root);
    }

    /// <summary>Shows <paramref name="view"/> on top of the page on screen.</summary>
    public static void Push(FrameworkElement view)
    {
        Stack.Add(view);
        Show();
    }

    /// <summary>Returns to the page under the one on screen; false when there is none.</summary>
    public static bool Back()
    {
        if (Stack.Count < 2) return false;
        Stack.RemoveAt(Stack.Count - 1);
        Show();
        return true;
    }

    /// <summary>Asks for the PIN for <paramref name="purpose"/> over the window.</summary>
    public static void AskPin(PinPurpose purpose, NavDestination? target = null) => _askPin?.Invoke(purpose, target);

    /// <summary>Full screen with the rail hidden, or back to the window.</summary>
    public static void SetImmersive(bool on) => _immersive?.Invoke(on);

    /// <summary>
    /// Lays <paramref name="view"/> over the window, on a sheet over a scrim when <paramref name="sheet"/>
    /// (a view with its own scrim, as the PIN pad, passes false); the returned action takes it down.
    /// </summary>
    public static Action Overlay(FrameworkElement view, bool sheet = true) => _overlay?.Invoke(view, sheet) ?? (() => { });

    /// <summary>Switches to the IPTV destination, then shows <paramref name="view"/> on it.</summary>
    public static void ShowIptv(FrameworkElement view)
    {
        _select?.Invoke(NavDestination.Iptv);
        // A locked IPTV page shows its lock screen, and nothing goes on top of it.
        if (Current is MenuLockView) return;
        Push(view);
    }

    private static void Show()
    {
        if (_host != null) _host.Content = Stack[^1];
        // The settings trip's PIN grace closes as soon as its page has left the stack.
        EditorPinGrace.Current.StackChanged(Stack);
        Changed?.Invoke();
    }
}
