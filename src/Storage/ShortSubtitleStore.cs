using System.IO;
using System.Text.Json;

using Renteno.Config;
using Renteno.Helpers;

namespace Renteno.Storage;

/// <summary>
/// Which server language each short got asked in last time.
///
/// <para>
/// The cache for someone's choice — strictly local per device, never pooled.
/// </para>
///
/// <para>
/// Capped rather than trimmed by hand. Least recently chosen is what goes — choosing a
/// language for a short again re-stamps it (every Put does), so a short that has not been
/// chosen in 300 shorts' worth of watching has earned losing its entry.
/// </para>
/// </summary>
public static class ShortSubtitleStore
{
    private static readonly string FilePath = Path.Combine(AppConfig.DataDir, "short_subtitles.json");
    private static readonly object Lock = new();
    /// <summary>
    /// At most 300 entries are kept after each Put.
    /// </summary>
    private const int Cap = 300;
    private const string LogFile = "storage.log";

    public sealed class Entry
    {
        public string Lang { get; set; }
        /// <summary>
        /// UTC ticks of the last Put; the only ordering used for eviction.
        /// </summary>
        public long At { get; set; }
    }

    private static Dictionary<string, Entry> _map;

    /// <summary>
    /// Holds the lock for the lookup; the first call also loads the file.
    /// </summary>
    public static bool TryGet(string shortId, out string lang)
    {
        lock (Lock)
            if (Map().TryGetValue(shortId, out var entry))
            {
                lang = entry.Lang;
                return true;
            }

        lang = null;
        return false;
    }

    public static void Put(string shortId, string lang)
    {
        lock (Lock)
        {
            var map = Map();
            // A repeat Put replaces the entry, so choosing again refreshes its stamp.
            map[shortId] = new Entry { Lang = lang, At = DateTime.UtcNow.Ticks };

            // Only one entry is added per Put, so at most the single oldest entry goes, with ties
            // in no set order.
            if (map.Count > Cap)
                foreach (var key in map.OrderBy(kv => kv.Value.At).Take(map.Count - Cap).Select(kv => kv.Key).ToList())
                    map.Remove(key);

            try
            {
                // Written to a side file and moved over, so a crash mid-write leaves the old file
                // whole.
                var tmp = FilePath + ".tmp";
                File.WriteAllText(tmp, JsonSerializer.Serialize(map));
                File.Move(tmp, FilePath, overwrite: true);
            }
            catch (Exception ex)
            {
                // The play still goes through — only next time it is not known — so it is
                // worth a line rather than a silent retry: a write that silently fails while
                // the app is otherwise fine is invisible.
                FileLog.Append(LogFile, "short_subtitles write failed, the choice lasts only this session: " + ex.Message);
            }
        }
    }

    private static Dictionary<string, Entry> Map()
    {
        if (_map != null) return _map;

        try
        {
            // A file holding JSON null gives an empty map rather than null.
            _map = File.Exists(FilePath)
                ? JsonSerializer.Deserialize<Dictionary<string, Entry>>(File.ReadAllText(FilePath)) ?? new()
                : new();
        }
        catch (Exception ex)
        {
            FileLog.Append(LogFile, "short_subtitles read failed, starting empty: " + ex.Message);
            // An unreadable file starts empty; the next Put overwrites it.
            _map = new();
        }

        return _map;
    }
}
