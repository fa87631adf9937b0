using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace Renteno.Helpers;

/// <summary>
/// The player's control auto-hide: a life timer that runs out and fades the chrome, and a
/// guard timer that keeps the chrome from being hit-testable while it fades in. A reveal
/// starts the guard before clearing hit-testability and a finished guard restores it. Also
/// owns the cursor: shown chrome shows the arrow, hidden chrome hides it.
/// </summary>
public sealed class PlayerChromeTimer
{
    /// <summary>
    /// How long a reveal keeps the chrome from being hit-testable.
    /// </summary>
    public static readonly TimeSpan RevealGuard = TimeSpan.FromMilliseconds(350);

    private readonly DispatcherTimer _life;
    private readonly DispatcherTimer _guard = new() { Interval = RevealGuard };
    private readonly FrameworkElement _cursorHost;
    private readonly Func<bool> _isShown;
    private readonly Action<bool> _setShown, _setHitTestable;
    private readonly Func<ChromeExpiry> _onExpired;

    /// <param name="setHitTestable">
    /// Drives IsHitTestVisible on the chrome panels.
    /// </param>
    /// <param name="onExpired">
    /// Asked fresh when the life timer runs out, so the decision is made the moment it is due
    /// rather than from a snapshot taken at reveal time.
    /// </param>
    public PlayerChromeTimer(
        TimeSpan life,
        FrameworkElement cursorHost,
        Func<bool> isShown,
        Action<bool> setShown,
        Action<bool> setHitTestable,
        Func<ChromeExpiry> onExpired)
    {
        _life = new DispatcherTimer { Interval = life };
        _cursorHost = cursorHost;
        _isShown = isShown;
        _setShown = setShown;
        _setHitTestable = setHitTestable;
        _onExpired = onExpired;
        _life.Tick += (_, _) =>
        {
            // Stopped before asking, so Rearm restarts a fresh full interval and any other answer
            // leaves it stopped.
            _life.Stop();
            switch (_onExpired())
            {
                case ChromeExpiry.Hide: Hide(); break;
                case ChromeExpiry.Rearm: _life.Start(); break;
            }
        };
        _guard.Tick += (_, _) =>
        {
            _guard.Stop();
            _setHitTestable(true);
        };
    }

    public bool Guarding => _guard.IsEnabled;

    /// <summary>
    /// Shows the chrome, restarts the life countdown, and, unless the chrome is already
    /// shown, guards hit-testability against its fade-in.
    /// </summary>
    public void Reveal()
    {
        // Already-shown chrome is left hit-testable, so moving over visible controls keeps them
        // clickable.
        if (!_isShown())
        {
            _setHitTestable(false);
            // Stop then Start restarts the full guard interval on each reveal.
            _guard.Stop();
            _guard.Start();
        }
        _setShown(true);
        // Null reverts to the host's inherited cursor rather than forcing an arrow.
        _cursorHost.Cursor = null;
        Restart();
    }

    public void Hide()
    {
        _life.Stop();
        _setShown(false);
        // Hide does not touch the guard; call EndGuard if a hide lands mid-guard.
        _cursorHost.Cursor = Cursors.None;
    }

    public void Restart()
    {
        _life.Stop();
        _life.Start();
    }

    /// <summary>A finished guard's body run early, for a hide mid-guard.</summary>
    public void EndGuard()
    {
        _guard.Stop();
        _setHitTestable(true);
    }

    /// <summary>
    /// Both timers off, hit-testability left as it is.
    /// </summary>
    public void Stop()
    {
        _life.Stop();
        _guard.Stop();
    }
}
