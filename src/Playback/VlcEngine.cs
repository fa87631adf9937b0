using LibVLCSharp.Shared;

namespace Renteno.Playback;

/// <summary>The process-wide libvlc, kept warm.
///
/// Building a LibVLC instance scans the plugin folder and loads its native libraries, which can
/// take a while, so one instance is built once off the UI thread and then shared.</summary>
public static class VlcEngine
{
    private static readonly string[] Options =
    [
        "--no-video-title-show", "--no-osd", "--no-mouse-events", "--no-keyboard-events",
    ];

    private static readonly object Gate = new();
    private static Task<LibVLC?>? _ready;

    /// <summary>A warm shared instance, or null when libvlc itself could not load.</summary>
    public static Task<LibVLC?> ReadyAsync()
    {
        // The lock makes concurrent first callers share one load instead of building two
        // instances.
        lock (Gate)
        {
            if (_ready is null)
            {
                // A failed load is cached as a null result and never retried within the process.
                _ready = Task.Run(Create);
            }
            return _ready;
        }
    }

    /// <summary>Kicks off the first libvlc load in the background so that the first film to play
    /// does not pay libvlc's start-up cost itself. Safe to call repeatedly.</summary>
    public static void Warm() => ReadyAsync();

    private static LibVLC? Create()
    {
        try
        {
            // Must run before the first LibVLC is constructed.
            Core.Initialize();
            // Options suppress libvlc's own title overlay, OSD and input handling so the host
            // window keeps them.
            return new LibVLC(Options);
        }
        catch
        {
            return null;
        }
    }

    /// <summary>Makes VLC reset its plugin cache and rebuild it now; false when libvlc could not
    /// load.</summary>
    public static bool BuildPluginCache()
    {
        try
        {
            // Creating a LibVLC instance runs the plugin scanner, which rewrites the cache when
            // asked to reset it first. The instance is disposed at once.
            Core.Initialize();
            // This instance is separate from the shared warm one and does not replace it.
            using (new LibVLC(["--reset-plugins-cache", "--no-video-title-show"])) { }
            return true;
        }
        catch
        {
            return false;
        }
    }
}
