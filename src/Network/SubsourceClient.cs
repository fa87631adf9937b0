/*
 * Searches the app API for subtitles by IMDb id and language, optionally narrowed to one episode,
 * and turns each result that has a download url into an OpenSubtitleResult tagged as Subsource.
 * All calls share one HttpClient built with a six-second timeout.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using Renteno.Helpers;
using Renteno.Models;

namespace Renteno.Network;

/// <summary>
/// Subsource search against the app API's /subtitles/search.
/// Best-effort: failures log one line and yield an empty list.
/// </summary>
public static class SubsourceClient
{
    public const int TimeoutSeconds = 6;
    private static readonly HttpClient Http = AppApi.Client(TimeoutSeconds);

    public static async Task<List<OpenSubtitleResult>> SearchAsync(string imdbId, string language, int? season, int? episode)
    {
        var results = new List<OpenSubtitleResult>();
        // Ids that do not start with "tt" (case-sensitive) return the empty list without sending
        // any request.
        if (!imdbId.StartsWith("tt", System.StringComparison.Ordinal))
            return results;

        var url = $"{Renteno.Config.AppConfig.AppApiUrl}/subtitles/search?imdbId={System.Uri.EscapeDataString(imdbId)}&lang={System.Uri.EscapeDataString(language)}";
        // Season and episode are added only when both are set; one alone is dropped, so the search
        // covers the whole title.
        if (season is { } s && episode is { } e) url += $"&season={s}&episode={e}";

        try
        {
            using var res = await Http.GetAsync(url).ConfigureAwait(false);
            if (!res.IsSuccessStatusCode)
            {
                FileLog.Append("player.log", $"subsource search: HTTP {(int)res.StatusCode}");
                return results;
            }
            await using var stream = await res.Content.ReadAsStreamAsync().ConfigureAwait(false);
            using var doc = await JsonDocument.ParseAsync(stream).ConfigureAwait(false);
            // A body with no results array, or a results value that is not an array, gives an
            // empty list rather than an error.
            if (!doc.RootElement.TryGetProperty("results", out var arr) || arr.ValueKind != JsonValueKind.Array)
                return results;

            foreach (var x in arr.EnumerateArray())
            {
                var downloadUrl = Str(x, "downloadUrl");
                if (string.IsNullOrEmpty(downloadUrl)) continue;
                // Downloads fall back to 0 when the field is missing, is not a number, or is
                // outside the Int32 range.
                var downloads = x.TryGetProperty("downloads", out var d) && d.ValueKind == JsonValueKind.Number &&
                    d.TryGetInt32(out var n) ? n : 0;
                // Str returns "" for missing or non-string properties, so id, language and name
                // are never null here.
                results.Add(new OpenSubtitleResult(
                    Str(x, "id"), Str(x, "language"), Str(x, "name"),
                    downloadUrl, "", downloads, 0,
                    SubtitleProvider.Subsource, ""));
            }
        }
        catch (System.Exception ex)
        {
            // The client timeout surfaces here as an exception and is logged like any other
            // failure.
            FileLog.Append("player.log", $"subsource search failed: {ex.GetType().Name}: {ex.Message}");
        }
        return results;
    }

    private static string Str(JsonElement obj, string key)
        => obj.TryGetProperty(key, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() ?? "" : "";
}
