using System.Globalization;
using System.Text.Json;

namespace Renteno.Iptv;

/// <summary>
/// Reads the Xtream Codes <c>player_api.php</c> answers. Providers are loose about types: ids and
/// numbers arrive as numbers or as strings, and missing values as null or "", so every field is
/// read as text and converted here.
/// </summary>
public static class IptvJson
{
    /// <summary>
    /// The login answer. Returns the container live streams are played in, "ts" when the provider
    /// allows it or names none. Throws <see cref="IptvFailure.Auth"/> for a refused login,
    /// <see cref="IptvFailure.Expired"/> for an expired subscription and
    /// <see cref="IptvFailure.Rejected"/> for an answer that is not JSON.
    /// </summary>
    public static string ParseLogin(string json)
    {
        try
        {
            using var doc = JsonDocument.Parse(json);
            var root = doc.RootElement;
            if (root.ValueKind != JsonValueKind.Object || !root.TryGetProperty("user_info", out var user)
                || user.ValueKind != JsonValueKind.Object || Text(user, "auth") != "1")
                throw new IptvException(IptvFailure.Auth);
            if (string.Equals(Text(user, "status"), "Expired", StringComparison.OrdinalIgnoreCase))
                throw new IptvException(IptvFailure.Expired);
            var formats = user.TryGetProperty("allowed_output_formats", out var f) && f.ValueKind == JsonValueKind.Array
                ? f.EnumerateArray().Where(e => e.ValueKind == JsonValueKind.String).Select(e => e.GetString()!).ToList()
                : [];
            return formats.Count == 0 || formats.Contains("ts") ? "ts" : formats[0];
        }
        catch (JsonException)
        {
            throw new IptvException(IptvFailure.Rejected);
        }
    }

    /// <summary>A category list; anything but an array is no categories. Throws JsonException for text that is not JSON.</summary>
    public static List<IptvCategory> ParseCategories(string json)
    {
        using var doc = JsonDocument.Parse(json);
        if (doc.RootElement.ValueKind != JsonValueKind.Array) return [];
        var list = new List<IptvCategory>();
        foreach (var el in doc.RootElement.EnumerateArray())
            if (el.ValueKind == JsonValueKind.Object && Text(el, "category_id") is { } id)
                list.Add(new IptvCategory(id, Text(el, "category_name") ?? id));
        return list;
    }

    /// <summary>
    /// A live, movie or series list; anything but an array is an empty list, and text that is not
    /// JSON is <see cref="IptvFailure.Rejected"/>. A <c>direct_source</c> is kept as the item's
    /// own address unless it is this login's standard address on this server, which
    /// <c>StreamUrl</c> builds from the account anyway and which would keep the password the
    /// list was loaded with.
    /// </summary>
    public static List<IptvItem> ParseStreams(Stream body, IptvKind kind, string server, string username, string password)
    {
        try
        {
            using var doc = JsonDocument.Parse(body);
            if (doc.RootElement.ValueKind != JsonValueKind.Array) return [];
            bool series = kind == IptvKind.Series;
            var list = new List<IptvItem>();
            foreach (var el in doc.RootElement.EnumerateArray())
            {
                if (el.ValueKind != JsonValueKind.Object || Text(el, series ? "series_id" : "stream_id") is not { } id) continue;
                var direct = Text(el, "direct_source");
                if (direct is not null && direct.StartsWith(server, StringComparison.OrdinalIgnoreCase)
                    && direct.Contains($"/{username}/{password}/", StringComparison.Ordinal))
                    direct = null;
                list.Add(new IptvItem(kind, id, Text(el, "name") ?? id,
                    Text(el, series ? "cover" : "stream_icon"), Text(el, "category_id") ?? "",
                    series ? null : Text(el, "container_extension"), direct,
                    Text(el, "rating"), Year(el), Text(el, "genre")));
            }
            return list;
        }
        catch (JsonException)
        {
            throw new IptvException(IptvFailure.Rejected);
        }
    }

    /// <summary>
    /// A <c>get_vod_info</c> or <c>get_series_info</c> answer. An answer that is not an object is
    /// <see cref="IptvDetails.Empty"/>; text that is not JSON throws JsonException.
    /// </summary>
    public static IptvDetails ParseDetails(string json, bool isSeries)
    {
        using var doc = JsonDocument.Parse(json);
        var root = doc.RootElement;
        if (root.ValueKind != JsonValueKind.Object) return IptvDetails.Empty;
        var info = root.TryGetProperty("info", out var i) && i.ValueKind == JsonValueKind.Object ? i : default;
        bool has = info.ValueKind == JsonValueKind.Object;
        var episodes = new Dictionary<int, IReadOnlyList<IptvEpisode>>();
        if (isSeries && root.TryGetProperty("episodes", out var bySeason) && bySeason.ValueKind == JsonValueKind.Object)
            foreach (var season in bySeason.EnumerateObject())
            {
                if (!int.TryParse(season.Name, NumberStyles.Integer, CultureInfo.InvariantCulture, out var s)
                    || season.Value.ValueKind != JsonValueKind.Array) continue;
                episodes[s] = season.Value.EnumerateArray()
                    .Where(e => e.ValueKind == JsonValueKind.Object && Text(e, "id") is not null)
                    .Select(e => Episode(e, s))
                    .OrderBy(e => e.Number)
                    .ToList();
            }
        return new IptvDetails(
            has ? Text(info, "plot") ?? Text(info, "description") : null,
            has ? (isSeries ? Text(info, "cover") : Text(info, "cover_big") ?? Text(info, "movie_image")) : null,
            has ? Backdrop(info) : null,
            has ? Split(Text(info, "genre")) : [],
            has ? Text(info, "rating") : null,
            has ? Year(info) : null,
            episodes,
            has ? Text(info, "tmdb_id") ?? Text(info, "tmdb") : null,
            has && Text(info, "cast") is { } cast ? Split(cast) : null);
    }

    static IptvEpisode Episode(JsonElement e, int season)
    {
        var info = e.TryGetProperty("info", out var i) && i.ValueKind == JsonValueKind.Object ? i : default;
        bool has = info.ValueKind == JsonValueKind.Object;
        return new IptvEpisode(
            Text(e, "id")!, season, Int(e, "episode_num") ?? 0, Text(e, "title") ?? "",
            Text(e, "container_extension") ?? "mp4",
            has ? Text(info, "plot") : null,
            has ? Text(info, "movie_image") : null,
            has ? Int(info, "duration_secs") : null);
    }

    /// <summary>The first backdrop: providers send one address or a list of them.</summary>
    static string? Backdrop(JsonElement info) =>
        !info.TryGetProperty("backdrop_path", out var b) ? null
        : b.ValueKind == JsonValueKind.Array
            ? b.EnumerateArray().Where(x => x.ValueKind == JsonValueKind.String).Select(x => x.GetString()).FirstOrDefault(x => !string.IsNullOrWhiteSpace(x))
            : Text(info, "backdrop_path");

    /// <summary>A year of its own, or the first four characters of a release date.</summary>
    static string? Year(JsonElement el) =>
        Text(el, "year") ?? ((Text(el, "releaseDate") ?? Text(el, "releasedate") ?? Text(el, "release_date")) is { Length: >= 4 } d ? d[..4] : null);

    static IReadOnlyList<string> Split(string? list) =>
        list is null ? [] : list.Split([',', '/'], StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);

    static int? Int(JsonElement el, string key) =>
        int.TryParse(Text(el, key), NumberStyles.Integer, CultureInfo.InvariantCulture, out var n) ? n : null;

    /// <summary>A string or number field as text; null when missing, null or blank.</summary>
    static string? Text(JsonElement el, string key)
    {
        if (!el.TryGetProperty(key, out var v)) return null;
        var s = v.ValueKind switch
        {
            JsonValueKind.String => v.GetString(),
            JsonValueKind.Number => v.GetRawText(),
            _ => null,
        };
        return string.IsNullOrWhiteSpace(s) ? null : s.Trim();
    }
}
