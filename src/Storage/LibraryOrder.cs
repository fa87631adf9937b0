using System.Text.Json;
using Renteno.Config;
using Renteno.Helpers;
using Renteno.Iptv;
using Renteno.Network;

namespace Renteno.Storage;

/// <summary>
/// The order the Library page lists its folders in, and which folders the page
/// leaves out. Two text files in the data directory, each a comma-separated
/// list of keys. An unsaved file is the shipped order, with nothing hidden.
/// </summary>
public static class LibraryOrder
{
    const string LogFile = "storage.log";
    const string OrderFile = "library_order.txt";
    const string HiddenFile = "library_hidden.txt";

    /// <summary>Cards moved or a folder hidden or restored.</summary>
    public static event Action? Changed;

    /// <summary>The folders in the order they should be listed — the shipped one until a move saves another.</summary>
    public static IReadOnlyList<LibrarySection> Order => _order ??= LibraryOrderRules.FromKeys(Read(OrderFile));

    /// <summary>The folders switched off — empty for a fresh install.</summary>
    public static IReadOnlySet<LibrarySection> Hidden => _hidden ??= LibraryOrderRules.HiddenFromKeys(Read(HiddenFile));

    /// <summary>True when the user has switched the folder off.</summary>
    public static bool IsHidden(LibrarySection section) => Hidden.Contains(section);

    /// <summary>True for the shipped order with nothing hidden.</summary>
    public static bool IsDefault => LibraryOrderRules.ToKeys(Order) is null && Hidden.Count == 0;

    /// <summary>Save a new order in full — the shipped one clears the file instead.</summary>
    public static void Update(IReadOnlyList<LibrarySection> next)
    {
        // A copy is cached, so a list the caller changes later does not alter the stored order.
        _order = next.ToList();
        Write(OrderFile, LibraryOrderRules.ToKeys(next));
        Changed?.Invoke();
    }

    /// <summary>Move one folder one place along. A move that would leave the range is a no-op.</summary>
    public static void Move(LibrarySection section, int delta) => Update(LibraryOrderRules.Moved(Order, section, delta));

    /// <summary>Switch a folder on the page off or back on — the folder keeps its place in the order.</summary>
    public static void ToggleHidden(LibrarySection section)
    {
        var hidden = new HashSet<LibrarySection>(Hidden);
        // Remove returning false means the folder was shown, so the toggle hides it instead.
        if (!hidden.Remove(section)) hidden.Add(section);
        _hidden = hidden;
        // An empty set is written as an empty file rather than deleted; HiddenFromKeys reads that
        // back as nothing hidden.
        Write(HiddenFile, LibraryOrderRules.HiddenToKeys(hidden));
        Changed?.Invoke();
    }

    /// <summary>The shipped order and nothing hidden — both files go away.</summary>
    public static void Reset()
    {
        _order = LibraryOrderRules.Default.ToList();
        _hidden = [];
        // Deleting the files rather than writing the defaults keeps an install that never changed
        // anything without these files.
        Write(OrderFile, null);
        Write(HiddenFile, null);
        Changed?.Invoke();
    }

    static void Write(string file, string? value)
    {
        var full = Path.Combine(AppConfig.DataDir, file);
        try
        {
            // Temp + move, so a crash mid-write leaves the old file whole.
            if (value is not null)
            {
                var tmp = full + ".tmp";
                File.WriteAllText(tmp, value);
                File.Move(tmp, full, overwrite: true);
            }
            else if (File.Exists(full)) File.Delete(full);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            // The cached value has already changed, so the page follows the change until the app
            // closes.
            FileLog.Append(LogFile, $"{file} write failed, the change lasts this session only: {ex.Message}");
        }
    }

    static string? Read(string file)
    {
        try
        {
            var path = Path.Combine(AppConfig.DataDir, file);
            return File.Exists(path) ? File.ReadAllText(path) : null;
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            // Null here feeds FromKeys and HiddenFromKeys, which turn it into the shipped order
            // and an empty hidden set.
            FileLog.Append(LogFile, $"{file} read failed, the shipped default is used: {ex.Message}");
            return null;
        }
    }

    static List<LibrarySection>? _order;
    static HashSet<LibrarySection>? _hidden;

    // A saved item is part of the page while the menu lets its kind show and
    // FavoritesStore draws it in the Library.
    internal static bool FavouriteVisible(string id, bool? isSeries = null) =>
        !MenuLock.Hides(id, isSeries) && FavoritesStore.DrawsInLibrary(id);

    /// <summary>Whether the Library page would draw at least one card.</summary>
    public static bool HoldsVisible()
    {
        var hidden = Hidden;
        // Favourite People is drawn from the people list, not FavoritesStore, so
        // it has to count here too.
        if (LibraryOrderRules.PeopleDraw(FavoritePeopleStore.All.Count, hidden)) return true;
        // Continue Watching counts only while that folder shows and one of its entries passes the
        // menu and library filter.
        if (!hidden.Contains(LibrarySection.Continue) && WatchStore.All.Any(w => FavouriteVisible(w.ImdbId, w.IsSeries))) return true;
        var unresolved = new List<string>();
        foreach (var id in FavoritesStore.Ids.Where(id => FavouriteVisible(id)))
        {
            var folder = FavoritesStore.IsAnimeId(id)
                ? LibrarySection.FavAnime
                : FavoritesStore.IsShortId(id)
                    ? LibrarySection.FavShort
                    : IptvIds.Parse(id)?.Kind switch
                    {
                        IptvKind.Live => LibrarySection.FavChannels,
                        IptvKind.Movie => LibrarySection.FavMovies,
                        IptvKind.Series => LibrarySection.FavSeries,
                        _ => (LibrarySection?)null
                    };
            // A known folder decides at once: a shown one ends the scan, a hidden one skips the id
            // without deferring it.
            if (folder is { } section) { if (!hidden.Contains(section)) return true; continue; }
            unresolved.Add(id);   // a metadata title, waiting on its type
        }
        // Every favourite had a known folder and all of them were hidden.
        if (unresolved.Count == 0) return false;
        // Titles whose type is cached count under Movies or Series; the rest
        // count while either of the two shows.
        var types = new Dictionary<string, bool>();
        // Peek reads only what is cached already, so ids without cached data stay unknown and
        // count as either type.
        foreach (var item in ContentCache.Peek(unresolved)) types[item.ImdbId] = item.IsSeries;
        return unresolved.Any(id => LibraryOrderRules.FilmFavouriteVisible(hidden, types.TryGetValue(id, out var s) ? s : null));
    }
}
