using System.Threading;
using System.Windows;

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
}
