// Stand-in for a user's IPTV provider: an Xtream Codes panel (player_api.php and get.php), which
// cannot be reached from here. It runs in-process on 127.0.0.1 with a free port and computes every
// answer from a data folder the caller gives it:
//   playlist.m3u  the provider's lineup: #EXTINF lines (tvg-logo, group-title, any other key="value"
//                 pairs become info fields) each followed by an address whose path holds /live/,
//                 /movie/ or /series/ and ends in <id>.<ext>; a series episode is named "Show S01 E02".
//   users.txt     one login per line: username password [status], status Active unless given.
//   any other file is served as it is at /<file name>.
// Stream addresses themselves (/live/..., /movie/..., /series/...) are not served.
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.StaticFiles;
using Microsoft.Extensions.Logging;

namespace Renteno.Stubs.IptvProvider;

/// <summary>The provider stand-in, serving one data folder.</summary>
public sealed partial class IptvProviderServer : IAsyncDisposable
{
    private WebApplication? _app;
    private readonly string _folder;

    /// <summary>The panel's address, without a trailing slash: an Xtream account's server.</summary>
    public string BaseUrl { get; private set; } = "";

    private IptvProviderServer(string folder) => _folder = folder;

    /// <summary>Starts a server for <paramref name="folder"/> on 127.0.0.1 with a port the system picks.</summary>
    public static async Task<IptvProviderServer> StartAsync(string folder)
    {
        var server = new IptvProviderServer(folder);
        var builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        builder.WebHost.UseUrls("http://127.0.0.1:0");
        var app = builder.Build();
        app.MapGet("/player_api.php", server.PlayerApi);
        app.MapGet("/get.php", server.Playlist);
        app.MapGet("/{file}", server.File);
        await app.StartAsync();
        server._app = app;
        server.BaseUrl = app.Urls.First().TrimEnd('/');
        return server;
    }

    public async ValueTask DisposeAsync()
    {
        if (_app is null) return;
        await _app.StopAsync();
        await _app.DisposeAsync();
        _app = null;
    }

    // ------------------------------------------------------------------ data

    /// <summary>One playlist entry: what it is, its id and container, and its #EXTINF fields.</summary>
    private sealed record Entry(string Kind, string Id, string Ext, string Name, string Group, Dictionary<string, string> Attrs);

    [GeneratedRegex(@"([A-Za-z0-9_-]+)=""([^""]*)""")]
    private static partial Regex AttrRx();

    [GeneratedRegex(@"/(live|movie|series)/(?:.*/)?([^/?]+)\.([A-Za-z0-9]+)(?:\?.*)?$")]
    private static partial Regex AddressRx();

    [GeneratedRegex(@"^(.+?)\s+S(\d+)\s*E(\d+)", RegexOptions.IgnoreCase)]
    private static partial Regex EpisodeRx();

    /// <summary>The lineup, read afresh on every request so a test may change the folder between calls.</summary>
    private List<Entry> Lineup()
    {
        var entries = new List<Entry>();
        string? name = null, group = null;
        Dictionary<string, string>? attrs = null;
        foreach (var raw in System.IO.File.ReadAllLines(Path.Combine(_folder, "playlist.m3u")))
        {
            var line = raw.Trim();
            if (line.StartsWith("#EXTINF", StringComparison.OrdinalIgnoreCase))
            {
                // The name follows the last comma that is not inside a quoted value.
                var cut = Regex.Match(line, @",(?=[^""]*$)");
                name = cut.Success ? line[(cut.Index + 1)..].Trim() : "";
                attrs = AttrRx().Matches(line).ToDictionary(m => m.Groups[1].Value.ToLowerInvariant(), m => m.Groups[2].Value);
                group = attrs.GetValueOrDefault("group-title", "");
            }
            else if (line.Length > 0 && !line.StartsWith('#') && AddressRx().Match(line) is { Success: true } m)
            {
                entries.Add(new Entry(m.Groups[1].Value, m.Groups[2].Value, m.Groups[3].Value,
                    string.IsNullOrEmpty(name) ? m.Groups[2].Value : name, group ?? "", attrs ?? []));
                name = group = null;
                attrs = null;
            }
        }
        return entries;
    }

    /// <summary>The status of a login, or null when the folder's users.txt does not hold it.</summary>
    private string? StatusOf(string? username, string? password)
    {
        foreach (var line in System.IO.File.ReadAllLines(Path.Combine(_folder, "users.txt")))
        {
            var parts = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length >= 2 && parts[0] == username && parts[1] == password)
                return parts.Length > 2 ? parts[2] : "Active";
        }
        return null;
    }

    /// <summary>Category ids are the 1-based place of a group among all groups, in playlist order.</summary>
    private static Dictionary<string, string> CategoryIds(List<Entry> lineup) =>
        lineup.Select(e => e.Group).Distinct().Select((g, i) => (g, i)).ToDictionary(x => x.g, x => (x.i + 1).ToString());

    /// <summary>A series' episodes grouped under the show's name, in playlist order; ids are 1-based places.</summary>
    private static List<(string Id, string Name, List<(Entry Entry, int Season, int Number)> Episodes)> Shows(List<Entry> lineup)
    {
        var shows = new List<(string, string, List<(Entry, int, int)>)>();
        foreach (var e in lineup.Where(e => e.Kind == "series"))
        {
            var m = EpisodeRx().Match(e.Name);
            var show = m.Success ? m.Groups[1].Value : e.Name;
            var episode = (e, m.Success ? int.Parse(m.Groups[2].Value) : 1, m.Success ? int.Parse(m.Groups[3].Value) : 1);
            var i = shows.FindIndex(s => s.Item2 == show);
            if (i < 0) shows.Add(((shows.Count + 1).ToString(), show, [episode]));
            else shows[i].Item3.Add(episode);
        }
        return shows;
    }

    /// <summary>The #EXTINF fields other than the logo and group, as info fields.</summary>
    private static JsonObject Info(Entry e, JsonObject into)
    {
        foreach (var (k, v) in e.Attrs)
            if (!k.StartsWith("tvg-") && k != "group-title") into[k] = v;
        return into;
    }

    // ---------------------------------------------------------------- routes

    private IResult PlayerApi(HttpRequest request)
    {
        string? user = request.Query["username"], pass = request.Query["password"], action = request.Query["action"];
        var status = StatusOf(user, pass);
        if (status is null) return Results.Json(new JsonObject { ["user_info"] = new JsonObject { ["auth"] = 0 } });
        var lineup = Lineup();
        var cats = CategoryIds(lineup);
        string Cat(Entry e) => cats[e.Group];
        JsonArray Categories(string kind) => [.. lineup.Where(e => e.Kind == kind).Select(e => e.Group).Distinct()
            .Select(g => new JsonObject { ["category_id"] = cats[g], ["category_name"] = g, ["parent_id"] = 0 })];
        JsonArray Streams(string kind) => [.. lineup.Where(e => e.Kind == kind).Select((e, i) => Info(e, new JsonObject
        {
            ["num"] = i + 1, ["name"] = e.Name, ["stream_type"] = kind, ["stream_id"] = e.Id,
            ["stream_icon"] = e.Attrs.GetValueOrDefault("tvg-logo", ""), ["category_id"] = Cat(e),
            ["container_extension"] = e.Ext,
        }))];
        JsonNode answer = action switch
        {
            null or "" => new JsonObject
            {
                ["user_info"] = new JsonObject
                {
                    ["username"] = user, ["password"] = pass, ["auth"] = 1, ["status"] = status,
                    ["allowed_output_formats"] = new JsonArray([.. lineup.Where(e => e.Kind == "live").Select(e => e.Ext).Distinct().Select(x => JsonValue.Create(x))]),
                },
                ["server_info"] = new JsonObject { ["url"] = request.Host.Host, ["port"] = request.Host.Port?.ToString() },
            },
            "get_live_categories" => Categories("live"),
            "get_vod_categories" => Categories("movie"),
            "get_series_categories" => Categories("series"),
            "get_live_streams" => Streams("live"),
            "get_vod_streams" => Streams("movie"),
            "get_series" => new JsonArray([.. Shows(lineup).Select((s, i) => Info(s.Episodes[0].Entry, new JsonObject
            {
                ["num"] = i + 1, ["name"] = s.Name, ["series_id"] = s.Id,
                ["cover"] = s.Episodes[0].Entry.Attrs.GetValueOrDefault("tvg-logo", ""), ["category_id"] = Cat(s.Episodes[0].Entry),
            }))]),
            "get_vod_info" => lineup.FirstOrDefault(e => e.Kind == "movie" && e.Id == request.Query["vod_id"]) is { } movie
                ? new JsonObject
                {
                    ["info"] = Info(movie, new JsonObject { ["name"] = movie.Name, ["cover_big"] = movie.Attrs.GetValueOrDefault("tvg-logo", "") }),
                    ["movie_data"] = new JsonObject { ["stream_id"] = movie.Id, ["name"] = movie.Name, ["container_extension"] = movie.Ext, ["category_id"] = Cat(movie) },
                }
                : new JsonObject { ["info"] = new JsonArray(), ["movie_data"] = new JsonArray() },
            "get_series_info" => Shows(lineup).FirstOrDefault(s => s.Id == request.Query["series_id"]) is { Name: not null } show
                ? new JsonObject
                {
                    ["seasons"] = new JsonArray([.. show.Episodes.Select(x => x.Season).Distinct().Select(s => new JsonObject { ["season_number"] = s })]),
                    ["info"] = Info(show.Episodes[0].Entry, new JsonObject { ["name"] = show.Name, ["cover"] = show.Episodes[0].Entry.Attrs.GetValueOrDefault("tvg-logo", "") }),
                    ["episodes"] = new JsonObject(show.Episodes.GroupBy(x => x.Season).Select(g => KeyValuePair.Create(g.Key.ToString(),
                        (JsonNode?)new JsonArray([.. g.Select(x => new JsonObject
                        {
                            ["id"] = x.Entry.Id, ["episode_num"] = x.Number, ["title"] = x.Entry.Name,
                            ["container_extension"] = x.Entry.Ext, ["season"] = x.Season, ["info"] = new JsonObject(),
                        })])))),
                }
                : new JsonArray(),
            _ => new JsonArray(),
        };
        return Results.Text(answer.ToJsonString(), "application/json");
    }

    /// <summary>The lineup as this login's M3U playlist, each address pointing at this panel.</summary>
    private IResult Playlist(HttpRequest request)
    {
        string? user = request.Query["username"], pass = request.Query["password"];
        if (StatusOf(user, pass) is null) return Results.StatusCode(403);
        var text = new System.Text.StringBuilder("#EXTM3U\n");
        foreach (var e in Lineup())
        {
            var logo = e.Attrs.GetValueOrDefault("tvg-logo", "");
            text.Append($"#EXTINF:-1 tvg-name=\"{e.Name}\" tvg-logo=\"{logo}\" group-title=\"{e.Group}\",{e.Name}\n");
            text.Append($"{BaseUrl}/{e.Kind}/{Uri.EscapeDataString(user!)}/{Uri.EscapeDataString(pass!)}/{e.Id}.{e.Ext}\n");
        }
        return Results.Text(text.ToString(), "audio/x-mpegurl");
    }

    /// <summary>Any other file of the folder, as it is.</summary>
    private IResult File(string file)
    {
        var path = Path.Combine(_folder, Path.GetFileName(file));
        if (!System.IO.File.Exists(path)) return Results.NotFound();
        if (!new FileExtensionContentTypeProvider().TryGetContentType(path, out var type)) type = "application/octet-stream";
        return Results.Bytes(System.IO.File.ReadAllBytes(path), type);
    }
}
