using System.Threading;
using System.Windows;
using Renteno.Helpers;
using Renteno.Network;
using Renteno.Playback;

namespace Renteno;

/// <summary>
/// The application: keeps the single-instance mutex for the whole run and brings the window to
/// the front each time a second launch raises the show event.
/// </summary>
public partial class App : Application
{
    static Mutex? _instance;
    static EventWaitHandle? _show;

    /// <summary>Called by Program before the app is created, with the mutex it claimed and the show event.</summary>
    public static void Adopt(Mutex instance, EventWaitHandle show)
    {
        _instance = instance;
        _show = show;
    }

    protected override void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);
        AuraTheme.Initialize();
        UiWatchdog.Start(Dispatcher);
        VlcEngine.Warm();
        QuietRestart.Start(() => MainWindow?.IsVisible == true, ReleaseInstance);
        // The program has no sign-in step of its own: the stored device credentials are in use from the start.
        ReferralClient.Start();
        MainWindow = new MainWindow();
        // A login start stays out of sight until a later launch asks for the window.
        if (!LaunchRules.HasFlag(e.Args, LaunchRules.BackgroundFlag)) MainWindow.Show();
        // The show event is auto-reset, so the wait re-arms itself for every later launch.
        if (_show != null)
            ThreadPool.RegisterWaitForSingleObject(_show, (_, _) => Dispatcher.BeginInvoke(BringToFront),
                null, Timeout.Infinite, executeOnlyOnce: false);
    }

    protected override void OnExit(ExitEventArgs e)
    {
        ReleaseInstance();
        base.OnExit(e);
    }

    /// <summary>Lets the next launch become the running instance.</summary>
    static void ReleaseInstance()
    {
        // Closed as well as released, so the name dies with this handle and the successor claims it anew.
        _instance?.ReleaseMutex();
        _instance?.Dispose();
        _instance = null;
    }

    void BringToFront()
    {
        if (MainWindow is not { } window) return;
        window.Show();
        if (window.WindowState == WindowState.Minimized) window.WindowState = WindowState.Normal;
        window.Activate();
    }
}
