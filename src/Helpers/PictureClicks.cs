using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Threading;
using Renteno.Playback;

namespace Renteno.Helpers;

/// <summary>
/// The player surface's click grammar, shared by the windowed and fullscreen surfaces so the
/// two cannot drift: a click on shown chrome hides it after the double-click window, a click
/// on hidden chrome shows it at once, and a second click inside the double-click window
/// cancels the pending hide and toggles fullscreen instead.
///
/// <see cref="Click"/> takes the event's own timestamp, the press that counts
/// should be the press's, not however late the handler happened to run.
/// </summary>
public sealed class PictureClicks
{
    private readonly PictureClickCounter _counter;
    private readonly DispatcherTimer _hide;
    private readonly Func<bool> _isShown;
    private readonly Action _show, _toggleFullscreen;

    public PictureClicks(Func<bool> isShown, Action show, Action hide, Action toggleFullscreen)
    {
        _isShown = isShown;
        _show = show;
        _toggleFullscreen = toggleFullscreen;
        // The user's OS double-click time bounds both the second-click match and the delayed hide.
        var window = DoubleClickTime();
        _counter = new PictureClickCounter(
            (int)window.TotalMilliseconds,
            SystemParameters.MinimumHorizontalDragDistance,
            SystemParameters.MinimumVerticalDragDistance);
        _hide = new DispatcherTimer { Interval = window };
        _hide.Tick += (_, _) =>
        {
            _hide.Stop();
            // The chrome may already be gone by the time the window closes.
            if (_isShown()) hide();
        };
    }

    public void Click(int timestampMs, Point at, bool canHide)
    {
        // True when this click completes a double click within the window and drag distance.
        if (_counter.Register(timestampMs, at.X, at.Y))
        {
            _hide.Stop();
            _toggleFullscreen();
            return;
        }

        if (canHide && _isShown())
        {
            _hide.Stop();
            _hide.Start();   // a further tap inside the window still means fullscreen
        }
        else
        {
            // Also cancels a pending hide, so a click while hiding is not allowed keeps the chrome
            // up.
            _hide.Stop();
            _show();
        }
    }

    public void Reset()
    {
        _counter.Reset();
        _hide.Stop();
    }

    [DllImport("user32.dll")]
    private static extern uint GetDoubleClickTime();

    private static TimeSpan DoubleClickTime() => TimeSpan.FromMilliseconds(GetDoubleClickTime());
}
