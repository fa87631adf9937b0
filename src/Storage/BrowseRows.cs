namespace Renteno.Storage;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Renteno.Config;
using Renteno.Helpers;

/// <summary>
/// Persistence of the browse tabs' home rows, one small file per tab: every order in a shared
/// atomic store would be rewritten whole by whichever tab moved last. Reads stay an in-memory hot
/// path answered by <see cref="BrowseRowRules"/> — every row paint on every tab asks — and the
/// one text that ever reaches the disk between loads passes through the same functions.
/// </summary>
public static class BrowseRowOrder
{
    const string LogFile = "storage.log";

    /// <summary>The arrangement changed for <paramref name="tab"/>: the rows re-order themselves.</summary>
    public static event Action<string> Changed;

    // Loaded once per tab; an empty list stands for the backend's arrangement.
    static readonly Dictionary<string, List<string>> Orders = [];

    // Loaded once per tab like Orders: the master's visibility switch reads Hidden once per row per
    // paint on every tab — a per-call split-and-parse would rebuild a set of every key on each one.
    static readonly Dictionary<string, HashSet<string>> HiddenSets = [];

    /// <summary>The keys in the saved order; empty names the backend's own.</summary>
    public static IReadOnlyList<string> Saved(string tab) => Orders.TryGetValue(tab, out var h)
        ? h
        : Orders[tab] = BrowseRowRules.FromText(Read($"browse_rows_{tab}.txt"));

    /// <summary>The keys arranged on the tab but switched off by their own master.</summary>
    public static IReadOnlySet<string> Hidden(string tab) => HiddenSets.TryGetValue(tab, out var h)
        ? h
        : HiddenSets[tab] = [.. BrowseRowRules.FromText(Read($"browse_rows_hidden_{tab}.txt"))];

    /// <summary>True while neither the order nor the masters were touched: the Refresh-only case.</summary>
    public static bool IsDefault(string tab) => Saved(tab).Count == 0 && Hidden(tab).Count == 0;

    /// <summary>The rows ordered for <paramref name="tab"/> against its backend families.</summary>
    public static List<string> Arrange(string tab, IReadOnlyList<string> defaults) => BrowseRowRules.Arrange(defaults, Saved(tab));

    /// <summary>
    /// The rows that still show on <paramref name="tab"/>: every key but its hidden ones, which the
    /// order keeps but the render never draws — the master can come back with the arrangement intact.
    /// </summary>
    public static List<string> Visible(string tab, IReadOnlyList<string> defaults)
    {
        var hidden = Hidden(tab);
        return [.. Arrange(tab, defaults).Where(k => !hidden.Contains(k))];
    }

    /// <summary>Move one row a slot <paramref name="delta"/> along and remember all of them.</summary>
    public static void Move(string tab, IReadOnlyList<string> defaults, string key, int delta)
    {
        // Persist puts back saved keys the backend no longer serves, each near its old neighbour,
        // so a family that returns later takes back its slot.
        var order = BrowseRowRules.Persist(BrowseRowRules.Moved(Arrange(tab, defaults), key, delta), Saved(tab));
        Orders[tab] = order;
        Write($"browse_rows_{tab}.txt", BrowseRowRules.ToText(order));
        Changed?.Invoke(tab);
    }

    /// <summary>Remember one row's master; every key but the masters stays a pure order.</summary>
    public static void SetHidden(string tab, string key, bool hidden)
    {
        // The set is copied rather than changed in place, because Hidden hands out the live
        // instance.
        var set = new HashSet<string>(Hidden(tab));
        if (hidden) set.Add(key); else set.Remove(key);
        HiddenSets[tab] = set;
        Write($"browse_rows_hidden_{tab}.txt", BrowseRowRules.ToText(set.Order(StringComparer.Ordinal)));
        Changed?.Invoke(tab);
    }

    /// <summary>Forget the arrangement and the masters: the backend's order and everything visible.</summary>
    public static void Reset(string tab)
    {
        Orders[tab] = [];
        HiddenSets[tab] = [];
        // A null text deletes the file, so the next load reads the backend's order again.
        Write($"browse_rows_{tab}.txt", null);
        Write($"browse_rows_hidden_{tab}.txt", null);
        Changed?.Invoke(tab);
    }

    static string Read(string file)
    {
        try
        {
            var path = Path.Combine(AppConfig.DataDir, file);
            return File.Exists(path) ? File.ReadAllText(path) : null;
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            FileLog.Append(LogFile, $"{file} read failed, the backend's order is used: {ex.Message}");
            return null;
        }
    }

    static void Write(string file, string text)
    {
        try
        {
            // Atomic: a crash mid-write must not leave a half file the next start reads back truncated.
            var path = Path.Combine(AppConfig.DataDir, file);
            if (text is null)
            {
                if (File.Exists(path)) File.Delete(path);
                return;
            }
            // Writing to a temporary file and moving it over the target with overwrite swaps the
            // whole file in one step.
            var tmp = path + ".tmp";
            File.WriteAllText(tmp, text);
            File.Move(tmp, path, true);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            FileLog.Append(LogFile, $"{file} write failed, the change lasts this session only: {ex.Message}");
        }
    }
}

/// <summary>
/// The browse tabs' reorderable home rows: order computation and the keys that identify a row —
/// filesystem-free for tests.
/// </summary>
public static class BrowseRowRules
{
    /// <summary>The key of the latest episodes row.</summary>
    public const string LatestEpisodes = "latest_episodes";

    /// <summary>The key of the latest releases row.</summary>
    public const string Latest = "latest";

    /// <summary>
    /// The canonical identity a library item files into a row under: its id when it has one,
    /// otherwise its served category, otherwise its name.
    /// </summary>
    public static string KeyOf(int tmdbId, string category, string name) => tmdbId > 0
        ? $"g{tmdbId}"
        : string.IsNullOrEmpty(category) ? $"n:{name.Replace(',', ' ')}" : $"c:{category.Replace(',', ' ')}";

    /// <summary>
    /// The stored order applied to a fresh default list: the saved sequence first with anything
    /// the library no longer serves dropped, then every default the save never named waiting in
    /// its backend slot, embedded after the nearest earlier default already placed. A user
    /// ordering nothing has nothing saved: the backend's arrangement serves as-is.
    /// </summary>
    public static List<string> Arrange(IReadOnlyList<string> defaults, IReadOnlyList<string> saved)
    {
        // Nothing saved serves the backend's list as it is, with duplicates removed.
        if (saved is null || saved.Count == 0) return [.. defaults.Distinct()];
        var present = new HashSet<string>(defaults);
        var seen = new HashSet<string>();
        // Saved keys the backend no longer serves are dropped, and a repeated saved key keeps only
        // its first place.
        var list = saved.Where(k => present.Contains(k) && seen.Add(k)).ToList();
        for (var i = 0; i < defaults.Count; i++)
        {
            var key = defaults[i];
            if (!seen.Add(key)) continue;
            // A new default goes right after the nearest earlier default already placed, or at the
            // front when there is none. For defaults [a,b,c] and saved [c,a], b lands after a:
            // [c,a,b].
            var at = 0;
            for (var j = i - 1; j >= 0; j--)
            {
                var anchor = list.IndexOf(defaults[j]);
                if (anchor >= 0) { at = anchor + 1; break; }
            }
            list.Insert(at, key);
        }
        return list;
    }

    /// <summary>The full arrangement a move is stored as: the orderable keys of the tab's family.</summary>
    public static List<string> Persist(IReadOnlyList<string> order, IReadOnlyList<string> oldSaved)
    {
        var list = order.Distinct().ToList();
        if (oldSaved is null) return list;
        for (var i = 0; i < oldSaved.Count; i++)
        {
            var key = oldSaved[i];
            if (list.Contains(key)) continue;
            var at = 0;
            for (var j = i - 1; j >= 0; j--)
            {
                var anchor = list.IndexOf(oldSaved[j]);
                if (anchor >= 0) { at = anchor + 1; break; }
            }
            list.Insert(at, key);
        }
        return list;
    }

    /// <summary>The same keys with one moved a slot earlier or later; ends stay put.</summary>
    public static List<string> Moved(IReadOnlyList<string> order, string key, int delta)
    {
        var list = order.ToList();
        var i = list.IndexOf(key);
        var to = i + delta;
        // A key not in the list, or a move past either end, leaves the order unchanged.
        if (i < 0 || to < 0 || to >= list.Count) return list;
        list.RemoveAt(i);
        list.Insert(to, key);
        return list;
    }

    /// <summary>Comma-separated keys back to the list: blanks away — the file's trailing newline too.</summary>
    public static List<string> FromText(string text) => [.. (text ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).Distinct()];

    /// <summary>The list to its single-line form; null stands for a family never arranged or cleared.</summary>
    public static string ToText(IEnumerable<string> keys)
    {
        var list = keys.ToList();
        // An empty list becomes null, and that deletes the file rather than writing an empty one.
        return list.Count == 0 ? null : string.Join(",", list);
    }
}
