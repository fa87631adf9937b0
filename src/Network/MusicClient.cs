using System.Net.Http;
using System.Text.Json;
using Renteno.Config;
using Renteno.Helpers;
using Renteno.Music;
using Renteno.Network;
using Renteno.Playback;

namespace Renteno.Network;

/// <summary>
/// The music backend, over the same app API the anime tab uses. No provider, no fallback chain, no
/// per-source headers: the client is anonymous and speaks one type. Kept beside AppApi rather than
/// inside it so the contract's endpoints are easy to find, and so AppApi stays the thin wire layer.
/// </summary>
public static class MusicClient
{
    private const string LogFile = "music.log";
    /// <summary>
    /// Browse calls give up after 20 seconds.
    /// </summary>
    private static readonly HttpClient Http = AppApi.Client(20);
    // /play crawls the music hub in the worst case; give it its own patience rather than the browse
    // client's 20s, and never block the UI thread on it.
    private static readonly HttpClient ResolveHttp = AppApi.Client(30);

    public const string Type = "music";

    private static string Locale => "&locale=" + AppConfig.ContentLocale;

    private static async Task<string?> GetAsync(HttpClient http, string path, CancellationToken ct = default)
    {
        try
        {
            // The base URL is prefixed here, so every path passed in starts with a slash.
            using var res = await http.GetAsync(AppConfig.AppApiUrl + path, ct).ConfigureAwait(false);
            if (!res.IsSuccessStatusCode)
            {
                FileLog.Append(LogFile, $"GET {path} -> {(int)res.StatusCode}");
                return null;
            }
            return await res.Content.ReadAsStringAsync(ct).ConfigureAwait(false);
        }
        catch (Exception e) when (e is not OperationCanceledException || !ct.IsCancellationRequested)
        {
            FileLog.Append(LogFile, $"GET {path} failed: {e.Message}");
            return null;
        }
    }

    public static async Task<MusicSections?> FetchSectionsAsync()
    {
        var json = await GetAsync(Http, "/sections?type=" + Type + Locale).ConfigureAwait(false);
        // Null means the request failed or was refused; an unparseable body is logged separately.
        if (json == null) return null;
        var r = MusicJson.ParseSections(json);
        if (r == null) FileLog.Append(LogFile, "sections: unreadable answer");
        return r;
    }

    public static async Task<List<MusicItem>?> FetchHeroAsync()
    {
        var json = await GetAsync(Http, "/hero?type=" + Type + Locale).ConfigureAwait(false);
        return json == null ? null : MusicJson.ParseHero(json);
    }

    /// <summary>
    /// Resolve one id to something the player can use: a quality ladder plus the single variant music
    /// always has, marked original. This returns the same SourceWalk shape every player already
    /// consumes.
    /// </summary>
    public static async Task<SourceWalk> ResolveAsync(string id, CancellationToken ct = default)
    {
        // An empty walk with no stream and index -1 is the "nothing to play" answer every failure
        // path returns.
        var none = new SourceWalk([], null, -1);
        // Ids that fail the music check are rejected before any request goes out.
        if (!MusicRules.IsMusicId(id)) return none;
        // The id is escaped so slashes or query characters in it stay inside the path segment.
        var json = await GetAsync(ResolveHttp, "/play/" + Uri.EscapeDataString(id), ct).ConfigureAwait(false);
        var play = json == null ? null : MusicJson.ParsePlay(json);
        if (play == null) { FileLog.Append(LogFile, $"resolve {id}: nothing to play"); return none; }
        FileLog.Append(LogFile, $"resolve {id} -> [{string.Join(",", play.Qualities.Select(q => q.Height))}]");

        var ladder = AnimeQuality.Normalize(play.Qualities.Select(q => new AnimeRendition(q.Height, q.Url)));
        var stream = new SourceStream
        {
            Url = play.Url,
            Urls = [play.Url],
            AudioVariants = [new AudioVariant("original", "", play.Url, ladder)],
        };
        // No source list, only the single stream, so there is nothing for a player to walk on to.
        return new SourceWalk([], stream, -1);
    }
}
