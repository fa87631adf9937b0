using System.IO;
using Renteno.Config;
using Renteno.Helpers;

namespace Renteno.Storage;

/// <summary>Two things about the main menu that the user asked for: where the
/// buttons sit, and which of them are hidden. Both are small lists
/// - nav_order.txt and nav_hidden.txt, comma separated, in the same place as
/// the watchlist and the lists. "settings" is in neither, because if it could
/// disappear there would be no way back to this page.</summary>
public static class NavMenu
{
    /// <summary>Order and hiding change in the settings page, and the shell
    /// has to redraw its rail when the setting changes - there are no polling
    /// loops for this.</summary>
    public static event Action? Changed;

    private const string LogFile = "storage.log";
    private const string OrderFile = "nav_order.txt";
    private const string HiddenFile = "nav_hidden.txt";

    /// <summary>The stable id for a destination, as the files store it.</summary>
    public static string IdOf(NavDestination d) => NavIds.IdOf(d);

    /// <summary>
    /// Ids that resolve to Library or Settings come back null here, so neither can be ordered,
    /// hidden or lost from the rail.
    /// </summary>
    private static NavDestination? FromId(string id)
        => NavIds.FromId(id) is { } d && Default.Contains(d) ? d : null;

    /// <summary>What the stored list means once a page may be absent: anything
    /// that no longer resolves to a destination the rail knows about is
    /// dropped, destinations missing from the list (new ones, or a legacy
    /// nav_order.txt that predates them) are appended, and a duplicate keeps
    /// only its first position - so new pages land at the end until the user
    /// moves them, and nothing can steal another page's place.</summary>
    public static List<NavDestination> Sanitize(IEnumerable<string> ids)
    {
        List<NavDestination> result = [];
        // A first pass keeps the stored order and drops unknown ids and repeats:
        // "music,search,music" gives Music then Search.
        foreach (var id in ids)
            if (FromId(id.Trim()) is { } d && !result.Contains(d))
                result.Add(d);
        // The second pass appends whatever is missing in Default order, so the result always holds
        // every Default page exactly once.
        foreach (var d in Default)
            if (!result.Contains(d))
                result.Add(d);
        return result;
    }

    public static readonly IReadOnlyList<NavDestination> Default =
        [NavDestination.Search, NavDestination.Movies, NavDestination.Series,
         NavDestination.Anime, NavDestination.Short, NavDestination.Music, NavDestination.Iptv];

    private static List<NavDestination>? _order;
    /// <summary>
    /// Read once and cached; only Move and Reset replace it.
    /// </summary>
    public static IReadOnlyList<NavDestination> Order
        => _order ??= Sanitize(ReadIds(OrderFile));

    private static HashSet<NavDestination>? _hidden;
    private static HashSet<NavDestination> Hidden =>
        _hidden ??= [.. ReadIds(HiddenFile).Select(id => FromId(id.Trim())).OfType<NavDestination>()];

    /// <summary>
    /// Default.Contains keeps Library and Settings from ever counting as hidden.
    /// </summary>
    public static bool IsHidden(NavDestination d) => Default.Contains(d) && Hidden.Contains(d);

    /// <summary>The rail, settings last: hiding a page must not be able to
    /// strand the person without the settings button that would bring it
    /// back. Library never hides, so it is always on the rail; the settings
    /// page controls only the catalogue pages (<see cref="Default"/>).
    /// <paramref name="keep"/> stays on the rail even while hidden.
    /// Nothing about the lock is consulted here: the rail shows the
    /// destination and the destination shows its own lock screen, so this
    /// answers page order and the user's own hide and nothing else.</summary>
    public static List<NavDestination> Rail(NavDestination? keep = null)
    {
        List<NavDestination> shown = [NavDestination.Library];
        // keep lets the page being shown stay on the rail while it is hidden, so it does not
        // vanish from under the user.
        shown.AddRange(Order.Where(d => !IsHidden(d) || d == keep));
        shown.Add(NavDestination.Settings);
        return shown;
    }

    public static bool Move(NavDestination d, int delta)
    {
        List<NavDestination> order = [.. Order];
        int i = order.IndexOf(d);
        int j = i + delta;
        // i < 0 covers a page not in the order; moves past either end are refused rather than
        // clamped, and nothing is written.
        if (i < 0 || j < 0 || j >= order.Count)
            return false;
        order.RemoveAt(i);
        order.Insert(j, d);
        _order = order;
        WriteIds(OrderFile, order.Select(IdOf));
        Changed?.Invoke();
        return true;
    }

    /// <summary>The page a start choice names, if it still names one the rail
    /// shows today: a page hidden after it was chosen turns the choice off
    /// too. Library is always a valid choice.</summary>
    public static NavDestination? ChosenStart => StartPage switch
    {
        null => null,
        var v when v == IdOf(NavDestination.Library) => NavDestination.Library,
        var v when FromId(v) is { } d && !IsHidden(d) => d,
        _ => null,
    };

    /// <summary>Every page a start choice could name today: Library first and
    /// then the rail's own pages, hidden ones left out.</summary>
    public static List<NavDestination> StartChoices
        => [NavDestination.Library, .. Order.Where(d => !IsHidden(d))];

    /// <summary>The first shown page that is not locked, in rail order, with
    /// Search as the fallback when there is none.</summary>
    public static NavDestination? FirstOpening =>
        StartPageRules.FirstOpening(
            Order.Where(d => !IsHidden(d) && !MenuLock.IsLocked(d)),
            NavDestination.Search);

    /// <summary>What the app opens on, as an id; null until the user has been
    /// asked. Setting null deletes the stored choice.</summary>
    public static string? StartPage
    {
        // Read from disk on every call rather than cached.
        get
        {
            var ids = ReadIds(StartPageFile);
            // Only the first id counts; anything after a comma is ignored.
            return ids.Length == 0 ? null : ids[0];
        }
        set
        {
            // A delete that fails is logged, and Changed is still raised even though the choice
            // stays.
            if (value is null)
            {
                try
                {
                    File.Delete(Path.Combine(AppConfig.DataDir, StartPageFile));
                }
                catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
                {
                    FileLog.Append(LogFile, $"start_page.txt delete failed, the choice stays: {ex.Message}");
                }
            }
            else
                WriteIds(StartPageFile, [value]);
            Changed?.Invoke();
        }
    }

    private const string StartPageFile = "start_page.txt";

    public static void SetHidden(NavDestination d, bool hidden)
    {
        if (!Default.Contains(d) || IsHidden(d) == hidden)
            return;
        // This is the cached set itself, so the change takes effect in memory even when the write
        // below fails.
        HashSet<NavDestination> hidden2 = Hidden;
        if (hidden) hidden2.Add(d);
        else hidden2.Remove(d);
        // Written in the order the rail currently has, so the file reads the
        // same as the ribbon whatever order the hide was toggled in.
        WriteIds(HiddenFile, Order.Where(hidden2.Contains).Select(IdOf));
        Changed?.Invoke();
    }

    /// <summary>Back to the out-of-the-box rail. Resets the order and the
    /// hide-list only - never the page locks, and never the start page.</summary>
    public static void Reset()
    {
        foreach (var file in new[] { OrderFile, HiddenFile })
        {
            try
            {
                File.Delete(Path.Combine(AppConfig.DataDir, file));
            }
            catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
            {
                // In memory below still does it for this session; whatever
                // a future launch reads from the file left on disk is
                // logged rather than silent.
                FileLog.Append(LogFile, $"{file} delete failed, the reset lasts this session only: {ex.Message}");
            }
        }
        // The in-memory reset does not depend on the deletes, so the rail resets now even if a
        // file stays behind for the next launch.
        _order = [.. Default];
        _hidden = [];
        Changed?.Invoke();
    }

    private static string[] ReadIds(string file)
    {
        try
        {
            string path = Path.Combine(AppConfig.DataDir, file);
            // A missing file and a failed read both give an empty list, which Sanitize turns into
            // the default order.
            return File.Exists(path)
                ? File.ReadAllText(path).Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                : [];
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            FileLog.Append(LogFile, $"{file} read failed, the default is used: {ex.Message}");
            return [];
        }
    }

    private static void WriteIds(string file, IEnumerable<string> ids)
    {
        try
        {
            string path = Path.Combine(AppConfig.DataDir, file);
            string tmp = path + ".tmp";
            File.WriteAllText(tmp, string.Join(",", ids));
            // The move replaces the file in one step, so a reader never sees half a list.
            File.Move(tmp, path, overwrite: true);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            FileLog.Append(LogFile, $"{file} write failed, the change lasts this session only: {ex.Message}");
        }
    }
}
