using Renteno.Config;
using Renteno.Helpers;
using System.Runtime.InteropServices;
using System.Threading;
namespace Renteno;
/// <summary>Custom entry point: a worker launch only builds the plugin cache, and a second launch asks the
/// running instance to come to the front instead of starting another app.</summary>
public static class Program
{
    /// <summary>The mutex that names this user's one allowed running app.</summary>
    internal const string InstanceName = "Renteno_SingleInstance_B5A1F0C2";
    /// <summary>The named event a second launch raises to ask the running app to come to the front.</summary>
    internal const string ShowEventName = "Renteno_Show_B5A1F0C2";
    // -1 permits every process, so the running instance may take the foreground when asked.
    private const int AsfwAny = -1;
    [DllImport("user32.dll")] private static extern bool AllowSetForegroundWindow(int processId);
    [STAThread]
    public static void Main(string[] args)
    {
        // A worker launch builds the plugin cache and returns before the mutex is claimed, so it
        // never counts as the running instance.
        switch (LaunchRules.Decide(args, firstInstance: true))
        {
            case LaunchAction.BuildPlayerCache:
                Playback.VlcEngine.BuildPluginCache();
                return;
        }
        // Null means another process already holds the name, so this launch only signals it and
        // exits.
        Mutex instance = LaunchRules.TryClaim(InstanceName);
        if (instance == null)
        {
            // Another instance already runs: ask it to come forward.
            HandOver();
            return;
        }
        StartupTrace.Mark("main entered", LaunchRules.HasFlag(args, "--background") ? "login start" : "user start");
        // AutoReset means each Set wakes one waiter once and then clears itself.
        var show = new EventWaitHandle(false, EventResetMode.AutoReset, ShowEventName);
        App.Adopt(instance, show);
        var app = new App();
        app.InitializeComponent();
        app.Run();
    }
    private static void HandOver()
    {
        // This launch grants foreground rights before raising the event, so the woken app is
        // allowed to bring its window to the front.
        AllowSetForegroundWindow(AsfwAny);
        // If the running app has closed between the mutex check and this open, opening fails and
        // this launch exits quietly.
        try
        {
            using var existing = EventWaitHandle.OpenExisting(ShowEventName);
            existing.Set();
        }
        catch (WaitHandleCannotBeOpenedException) { }
    }
}
