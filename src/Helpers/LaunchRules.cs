using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Renteno.Helpers;

/// <summary>
/// The launch questions as pure data, separate so they can be asked without starting the desktop.
/// No Windows handles, no WPF, nothing that would spawn a process.
/// </summary>
public static class LaunchRules
{
    /// <summary>
    /// Marks a launch as the autostart entry's, so it opens quietly in the tray rather than
    /// with a window.
    /// </summary>
    public const string BackgroundFlag = "--background";

    /// <summary>
    /// Runs the player cache build and exits before anything opens. The installer passes this
    /// so the build happens once at install time.
    /// </summary>
    public const string CacheFlag = "--build-vlc-cache";

    /// <summary>Case-insensitive, a launcher that lowercases never muffles a deliberate launch.</summary>
    public static bool HasFlag(IEnumerable<string> args, string flag) =>
        args.Contains(flag, StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// What a launch should do, settled before anything heavy starts. The cache build comes
    /// first; otherwise the first instance runs and any later one hands over to it.
    /// </summary>
    public static LaunchAction Decide(IEnumerable<string> args, bool firstInstance)
    {
        // The cache flag wins even for a second instance, which therefore never hands over.
        if (HasFlag(args, CacheFlag)) return LaunchAction.BuildPlayerCache;
        return firstInstance ? LaunchAction.Run : LaunchAction.HandOver;
    }

    /// <summary>
    /// Claims the named single-instance mutex. Returns the owned mutex, which the caller keeps
    /// for the app's lifetime, or null when another instance already owns it.
    /// </summary>
    public static Mutex? TryClaim(string name)
    {
        // initiallyOwned true: the creator holds the mutex only when it created it; otherwise the
        // handle is released at once.
        var mutex = new Mutex(true, name, out var owner);
        if (owner) return mutex;
        mutex.Dispose();
        return null;
    }
}
