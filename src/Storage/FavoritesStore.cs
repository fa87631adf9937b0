using System.Text.Json;
using System.Text.Json.Serialization;
using Renteno.Config;
using Renteno.Models;
using Renteno.Network;

namespace Renteno.Storage;

/// <summary>
/// One starred title and the kind it was starred as: "anime", "short" or null for the rest. A
/// catalogue title keeps its card's item, so the Library can draw it after a restart.
/// </summary>
public sealed record FavoriteEntry(
    [property: JsonPropertyName("id")] string Id,
    [property: JsonPropertyName("kind")] string? Kind,
    [property: JsonPropertyName("item")] ContentItem? Item = null);

/// <summary>
/// The starred titles, kept the way the favourite people are: a plain settings file in the data
/// folder, read once and then kept hot, written whole on every change.
/// </summary>
/// <remarks>
/// An id alone does not say whether it names an anime or a short title, so each entry keeps the
/// kind its card had when it was starred; the Library and the menu lock sort favourites by it.
/// </remarks>
public static class FavoritesStore
{
    const string LogFile = "storage.log";
    const string FileName = "favorites.json";

    /// <summary>
    /// Stays null until the first read, so the file is parsed at most once per run.
    /// </summary>
    static List<FavoriteEntry>? _all;

    static List<FavoriteEntry> All => _all ??= Read();

    /// <summary>Raised for each title starred (true) or unstarred (false), after the save.</summary>
    public static event Action<string, bool>? Changed;

    /// <summary>Every starred id, the most recently starred first.</summary>
    public static IEnumerable<string> Ids => All.Select(e => e.Id).ToList();

    public static bool Contains(string id) => All.Any(e => e.Id == id);

    /// <summary>Stars the title, or unstars it when it is starred already; answers the new state.</summary>
    public static bool Toggle(ContentItem item)
    {
        bool starred = !Contains(item.ImdbId);
        // The title's type is known now, so the Library can file it without a fetch this session.
        if (starred) ContentCache.Remember([item]);
        Commit(starred
            ? [new FavoriteEntry(item.ImdbId, item.IsAnime ? "anime" : item.IsShort ? "short" : null,
                Iptv.IptvIds.IsIptvId(item.ImdbId) ? null : item), .. All]
            : [.. All.Where(e => e.Id != item.ImdbId)]);
        Changed?.Invoke(item.ImdbId, starred);
        return starred;
    }

    /// <summary>Unstars every title the predicate picks, e.g. those of a removed IPTV account.</summary>
    public static void RemoveWhere(Func<string, bool> match)
    {
        var removed = All.Where(e => match(e.Id)).Select(e => e.Id).ToList();
        // Nothing picked writes nothing and raises nothing.
        if (removed.Count == 0) return;
        Commit([.. All.Where(e => !removed.Contains(e.Id))]);
        foreach (var id in removed) Changed?.Invoke(id, false);
    }

    /// <summary>Whether the Library has a folder for what the id names; music has none.</summary>
    public static bool DrawsInLibrary(string id) => !Music.MusicRules.IsMusicId(id);

    /// <summary>Whether the id was starred as an anime title.</summary>
    public static bool IsAnimeId(string? id) => KindOf(id) == "anime";

    /// <summary>Whether the id was starred as a short title.</summary>
    public static bool IsShortId(string? id) => KindOf(id) == "short";

    static string? KindOf(string? id) => All.FirstOrDefault(e => e.Id == id)?.Kind;

    static void Commit(List<FavoriteEntry> next)
    {
        // Memory first, so a failed write still leaves this session showing the change.
        _all = next;
        string file = Path.Combine(AppConfig.DataDir, FileName);
        try
        {
            // Temp + move, so an interrupted write leaves the old file whole.
            string tmp = file + ".tmp";
            File.WriteAllText(tmp, JsonSerializer.Serialize(next));
            File.Move(tmp, file, overwrite: true);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            Helpers.FileLog.Append(LogFile, $"{FileName} write failed, the change lasts this session only: {ex.Message}");
        }
    }

    static List<FavoriteEntry> Read()
    {
        try
        {
            string file = Path.Combine(AppConfig.DataDir, FileName);
            List<FavoriteEntry> read = File.Exists(file)
                ? [.. (JsonSerializer.Deserialize<List<FavoriteEntry>>(File.ReadAllText(file)) ?? []).OfType<FavoriteEntry>()]
                : [];
            // The kept items tell the Library, the menu lock and the order what each title is.
            ContentCache.Remember(read.Select(e => e.Item).OfType<ContentItem>());
            return read;
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or JsonException)
        {
            // A damaged file reads as nothing starred; the next star replaces it.
            Helpers.FileLog.Append(LogFile, $"{FileName} read failed, starting with no favourites: {ex.Message}");
            return [];
        }
    }
}
