using System.Net.Http;
using System.Text.Json;
using Renteno.Config;
using Renteno.Helpers;
using Renteno.Models;

namespace Renteno.Network;

/// <summary>
/// The client for the server's Short shelf: rows, rails, search, details and the
/// /play resolve, all on the short routes and narrowed to the viewer's picked language.
/// </summary>
public static class ShortClient
{
    static readonly HttpClient Http = AppApi.Client(20);

    // the longer timeout for play resolves.
    static readonly HttpClient StreamHttp = AppApi.Client(35);

    static readonly JsonSerializerOptions JsonOpts = new() { PropertyNameCaseInsensitive = true };

    // the player capability and file-subtitle flags the detail and play calls ask with.
    const string PlayerCapability = "&player=2";
    const string FileSubtitles = "&subs=files";
    const string LogFile = "short.log";

    /// <summary>
    /// Items per rail page.
    /// </summary>
    public const int PageSize = 40;

    /// <summary>
    /// Search answers, cached per request path (the viewer query included).
    /// </summary>
    static readonly SearchAnswerCache<ContentItem> SearchAnswers = new();

    /// <summary>
    /// The most ids one /items call asks for.
    /// </summary>
    const int ItemsCap = 200;

    /// <summary>
    /// Every failure, network, status or bad JSON, is logged and returned as null, so callers read
    /// null as unreachable.
    /// </summary>
    static async Task<T?> GetJsonAsync<T>(string path) where T : class
    {
        try
        {
            // A literal JSON null body also deserializes to null, indistinguishable from a failure
            // to the caller.
            return JsonSerializer.Deserialize<T>(await Http.GetStringAsync(AppConfig.AppApiUrl + path).ConfigureAwait(false), JsonOpts);
        }
        catch (Exception ex) { FileLog.Append(LogFile, $"GET {path} failed: {ex.Message}"); return null; }
    }

    /// <summary>
    /// The viewer query string: the content locale the user watches in, plus the
    /// source preferences. Read per request from the live settings.
    /// </summary>
    static string Viewer => "&locale=" + AppConfig.ContentLocale + SourcePrefs.Param;

    /// <summary>
    /// The viewer's language pick, read once from storage and cached, so every fetch
    /// path reads the same pick without a storage read each time;
    /// <see cref="PickLanguage"/> changes it.
    /// </summary>
    static readonly object PickLock = new();

    static string? _pickedLanguage;
    static bool _pickLoaded;

    public static string PickedLanguage
    {
        get
        {
            lock (PickLock)
            {
                if (!_pickLoaded)
                {
                    // Loaded once per process; later storage changes made elsewhere are not seen,
                    // only PickLanguage updates the cache.
                    _pickedLanguage = Storage.SecureStorage.Shared.ShortLanguage;
                    _pickLoaded = true;
                }
                // The null-forgiving operator only silences the compiler; whatever storage
                // returns, null included, is handed back as is.
                return _pickedLanguage!;
            }
        }
    }

    /// <summary>
    /// Sets the viewer's pick. Empty is one in its own right: the whole catalog, no
    /// language applied. Returns whether the pick actually changed.
    /// </summary>
    public static bool PickLanguage(string code)
    {
        lock (PickLock)
        {
            // An equal pick returns false before the storage write, so repeated picks never touch
            // storage.
            if (_pickLoaded && _pickedLanguage == code) return false;
            _pickedLanguage = code;
            _pickLoaded = true;
        }
        // Storage is written outside the lock; two racing picks can leave storage holding a
        // different value than the cached pick.
        Storage.SecureStorage.Shared.ShortLanguage = code;
        return true;
    }

    /// <summary>
    /// Appends the viewer query to a path and, when a <paramref name="shelf"/> is
    /// given, the <c>shortLang</c> it narrows to.
    /// </summary>
    static string ShortPath(string path, string? shelf)
    {
        // Viewer always starts with '&', so a path without a query gets '?' plus the rest, e.g.
        // "/hero" becomes "/hero?locale=..." rather than "/hero?&locale=...".
        var join = path.Contains('?') ? Viewer : "?" + Viewer[1..]; // drop the leading '&'
        var query = string.IsNullOrEmpty(shelf) ? "" : "&shortLang=" + Uri.EscapeDataString(shelf);
        return path + join + query;
    }

    // the language list, cached with the viewer query it was fetched for.
    static (string? Key, ShortLanguages Value)? _languages;

    /// <summary>
    /// The catalog's languages for the short shelf, in the server's order, with the
    /// server's default. Cached per viewer for the session; null when the server
    /// defines none or is unreachable.
    /// </summary>
    public static async Task<ShortLanguages?> FetchLanguagesAsync()
    {
        var viewer = Viewer;
        // The cache key is the whole viewer query, so changing the content locale or source
        // preferences refetches; the read and write of _languages take no lock, so two racing
        // first calls may both fetch.
        if (_languages is { } cached && cached.Key == viewer) return cached.Value;
        var data = await GetJsonAsync<LanguagesDto>(ShortPath("/short/languages", null)).ConfigureAwait(false);
        var items = data?.Items.Where(i => !string.IsNullOrWhiteSpace(i.Code) && !string.IsNullOrWhiteSpace(i.Name))
            .Select(i => new ShortLanguage(i.Code, i.Name)).ToList();
        // A failed or empty answer is not cached, so the next call asks the server again.
        if (data == null || items == null || items.Count == 0) return null;
        // A missing default becomes empty, which PickLanguage treats as the whole catalog.
        var stamped = new ShortLanguages(data.Default ?? "", items);
        _languages = (viewer, stamped);
        return stamped;
    }

    /// <summary>
    /// The short shelf for Home: its own rows, then the newest titles as the
    /// Recently Added row. Null when the server is unreachable.
    /// </summary>
    public static async Task<BrowseData?> FetchSectionsAsync(int rowLimit, string? shelf)
    {
        var data = await GetJsonAsync<SectionsDto>(ShortPath($"/sections?type=short&limit={rowLimit}", shelf)).ConfigureAwait(false);
        if (data == null) return null;
        return new BrowseData(
            data.Sections.Select(s => new GenreSection { Name = s.Name, AnimeCategory = s.Id,
                Items = s.Items.Select(i => i.ToItem()).ToList() }).ToList(),
            data.Latest.Select(i => i.ToItem()).ToList(),
            new System.Collections.Generic.List<EpisodeCard>());
    }

    /// <summary>
    /// The shelf's hero titles. Null when the server is unreachable.
    /// </summary>
    public static async Task<List<ContentItem>?> FetchHeroAsync(string shelf)
    {
        var data = await GetJsonAsync<PageDto>(ShortPath("/hero?type=short", shelf)).ConfigureAwait(false);
        return data?.Items.Select(i => i.ToItem()).ToList();
    }

    /// <summary>
    /// One rail page of the shelf: newest-first, or a genre category of it with a
    /// <paramref name="category"/>. Null when the server is unreachable.
    /// </summary>
    public static async Task<List<ContentItem>?> FetchPageAsync(string? category, int offset)
    {
        var path = category == null
            ? $"/latest?type=short&limit={PageSize}&offset={offset}"
            : $"/category?type=short&genre={Uri.EscapeDataString(category)}&limit={PageSize}&offset={offset}";
        // Rails are always narrowed to the stored pick, unlike sections and hero, which take the
        // shelf from the caller.
        var data = await GetJsonAsync<PageDto>(ShortPath(path, PickedLanguage)).ConfigureAwait(false);
        return data?.Items.Select(i => i.ToItem()).ToList();
    }

    public static Task<List<ContentItem>> SearchAsync(string query, int limit = 20)
    {
        // The cache key is the full path with the viewer query, so the same text under another
        // locale or source preference is a separate entry.
        var path = ShortPath($"/search?type=short&q={Uri.EscapeDataString(query)}&limit={limit}", null);
        return SearchAnswers.GetOrFetchAsync(path, async () =>
        {
            var data = await GetJsonAsync<PageDto>(path).ConfigureAwait(false);
            return data?.Items.Select(i => i.ToItem()).ToList();
        });
    }

    /// <summary>
    /// Resolves cold ids (the watchlist and history panels) against the catalog's
    /// /items, shorts only. The batch is capped at <see cref="ItemsCap"/>; null when
    /// the server is unreachable.
    /// </summary>
    public static async Task<List<ContentItem>?> FetchItemsAsync(IEnumerable<string> ids)
    {
        // Ids past the first ItemsCap are silently dropped; a caller with more must batch itself.
        var batch = ids.Take(ItemsCap).ToList();
        // An empty id list answers with an empty list without a request, so empty here never means
        // unreachable.
        if (batch.Count == 0) return new List<ContentItem>();
        // the viewer's own picked language for the catalog's titles.
        var data = await GetJsonAsync<ItemsDto>(ShortPath("/items?ids=" + Uri.EscapeDataString(string.Join(",", batch)), PickedLanguage)).ConfigureAwait(false);
        return data?.Short.Select(i => i.ToItem()).ToList();
    }

    // one short as the row carries it; poster/dubbed/badge are optional display data.
    sealed class ItemDto
    {
        public string Id { get; set; } = "";
        public string Title { get; set; } = "";
        public string? PosterUrl { get; set; }
        public bool Dubbed { get; set; }
        public bool HasTurkishSubtitle { get; set; }
        public string? Badge { get; set; }

        public ContentItem ToItem() => new()
        {
            ImdbId = Id,
            Title = Title,
            Type = "tv",
            PosterUrl = PosterUrl,
            HasTurkishAudio = Dubbed,
            HasTurkishSubtitle = HasTurkishSubtitle,
            IsShort = true,
            ShelfBadge = string.IsNullOrWhiteSpace(Badge) ? null : Badge.Trim()
        };
    }

    sealed class SectionDto
    {
        public string Id { get; set; } = "";
        public string Name { get; set; } = "";
        public List<ItemDto> Items { get; set; } = new();
    }

    sealed class SectionsDto
    {
        public List<ItemDto> Latest { get; set; } = new();
        public List<SectionDto> Sections { get; set; } = new();
    }

    sealed class PageDto { public List<ItemDto> Items { get; set; } = new(); }

    sealed class ItemsDto { public List<ItemDto> Short { get; set; } = new(); }

    sealed class LanguageDto
    {
        public string Code { get; set; } = "";
        public string Name { get; set; } = "";
    }

    sealed class LanguagesDto
    {
        public string? Default { get; set; }
        public List<LanguageDto> Items { get; set; } = new();
    }

    sealed class SeasonDto
    {
        public int Season { get; set; }
        public List<int> Episodes { get; set; } = new();
    }

    sealed class DetailDto
    {
        public string Id { get; set; } = "";
        public string Title { get; set; } = "";
        public string? PosterUrl { get; set; }
        public string? BackdropUrl { get; set; }
        public string? Overview { get; set; }
        public string? Platform { get; set; }
        public List<string> Genres { get; set; } = new();
        public int? EpisodeCount { get; set; }
        public List<SeasonDto> Seasons { get; set; } = new();
    }

    /// <summary>
    /// A short's detail and its available sources, both read from one answer.
    /// Null when the server has no such short or is unreachable.
    /// </summary>
    public static async Task<(TitleDetail Detail, List<SourceOption> Sources)?> FetchDetailAsync(string id)
    {
        // the detail is asked for in the viewer's picked language.
        var path = ShortPath("/title/" + Uri.EscapeDataString(id) + "?" + PlayerCapability[1..], PickedLanguage);
        DetailDto? dto;
        List<SourceOption> sources;
        try
        {
            var raw = await Http.GetStringAsync(AppConfig.AppApiUrl + path).ConfigureAwait(false);
            dto = JsonSerializer.Deserialize<DetailDto>(raw, JsonOpts);
            // The same body is parsed twice: once typed for the detail, once as a document for the
            // sources, so a source parse failure also drops the detail.
            using var doc = JsonDocument.Parse(raw);
            sources = SourcesClient.ParseSources(doc.RootElement);
        }
        catch (Exception ex) { FileLog.Append(LogFile, $"GET {path} failed: {ex.Message}"); return null; }
        if (dto == null) return null;

        // season 1's episodes are the flat list the player plays; the server's own
        // episode count wins for the meta line when it gives one.
        var allEpisodes = dto.Seasons.Where(s => s.Season == 1).SelectMany(s => s.Episodes).Distinct().OrderBy(e => e).ToList();
        // With no server count, the highest season-1 episode number stands in, e.g. episodes
        // {1,2,5} give 5, not 3.
        var catalogCount = dto.EpisodeCount ?? (allEpisodes.Count > 0 ? allEpisodes.Max() : 0);

        var metaParts = new List<string>();
        if (!string.IsNullOrWhiteSpace(dto.Platform)) metaParts.Add(dto.Platform!);
        // A count of zero or less adds no episode text to the meta line.
        if (catalogCount > 0)
            metaParts.Add(string.Format(catalogCount == 1 ? Localized.Ui.AnimeEpisodeOne : Localized.Ui.AnimeEpisodeMany, catalogCount));
        // At most three non-blank genres reach the meta line; the Genres list itself keeps all of
        // them, blanks included.
        metaParts.AddRange(dto.Genres.Where(g => !string.IsNullOrWhiteSpace(g)).Take(3));

        var detail = new TitleDetail
        {
            ImdbId = dto.Id,
            Type = "tv",
            PosterUrl = dto.PosterUrl,
            BackdropUrl = dto.BackdropUrl,
            Title = dto.Title,
            Overview = dto.Overview ?? "",
            Genres = dto.Genres,
            Seasons = allEpisodes.Count > 0
                ? new List<SeasonInfo> { new() { Season = 1, Episodes = allEpisodes.Max(), EpisodeNumbers = allEpisodes } }
                : (catalogCount > 0 ? new List<SeasonInfo> { new() { Season = 1, Episodes = catalogCount } } : new List<SeasonInfo>()),
            MetaOverride = string.Join("  ·  ", metaParts)
        };
        return (detail, sources);
    }

    /// <summary>
    /// Asks the server's /play for one episode's stream. The answer carries an empty
    /// source list and the stream, or no stream when the server has none or fails.
    /// </summary>
    public static async Task<SourceWalk> ResolveWalkAsync(string id, int episode, string? source = null,
        CancellationToken ct = default)
    {
        // The /play answer never fills the chain; it stays empty in every returned walk.
        var chain = new List<SourceOption>();
        // the chosen source rides to the server too.
        var path = ShortPath($"/play/{Uri.EscapeDataString(id)}?episode={episode}{PlayerCapability}{FileSubtitles}"
                             + (string.IsNullOrEmpty(source) ? "" : "&source=" + Uri.EscapeDataString(source)), PickedLanguage);
        try
        {
            using var response = await StreamHttp.GetAsync(AppConfig.AppApiUrl + path, ct).ConfigureAwait(false);
            FileLog.Append(LogFile, $"resolve {id} E{episode} source={source ?? "-"} -> {(int)response.StatusCode}");
            // any failed status is logged and answered as no stream, never thrown.
            if (!response.IsSuccessStatusCode) return new SourceWalk(chain, null);

            var body = await response.Content.ReadAsStringAsync(ct).ConfigureAwait(false);
            using var doc = JsonDocument.Parse(body);
            var root = doc.RootElement;
            // A url that is missing, null or empty means no stream; a non-string url makes
            // GetString throw, which the catch answers the same way.
            if (!root.TryGetProperty("url", out var urlEl) || urlEl.GetString() is not { Length: > 0 } url)
                return new SourceWalk(chain, null);

            var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (root.TryGetProperty("headers", out var hEl) && hEl.ValueKind == JsonValueKind.Object)
                foreach (var prop in hEl.EnumerateObject())
                    if (prop.Value.ValueKind == JsonValueKind.String && prop.Value.GetString() is { } hv)
                        headers[prop.Name] = hv;

            // A nextEpisode that is absent, null or a string leaves next as null; GetInt32 throws
            // on a number outside int range, which lands in the catch below.
            int? next = root.TryGetProperty("nextEpisode", out var nextEl) && nextEl.ValueKind == JsonValueKind.Number
                ? nextEl.GetInt32() : null;
            var epCount = root.TryGetProperty("episodeCount", out var countEl) && countEl.ValueKind == JsonValueKind.Number
                ? countEl.GetInt32() : 0;
            var answeredBy = root.TryGetProperty("source", out var sourceEl) ? sourceEl.GetString() ?? "" : "";
            // Turkish audio is assumed when the field is missing or null; only an explicit JSON
            // false turns it off.
            var hasTurkishAudio = !root.TryGetProperty("hasTurkishAudio", out var ta) || ta.ValueKind != JsonValueKind.False;
            // the answering delivery's container, hls unless the server names another.
            var format = root.TryGetProperty("format", out var formatEl) && formatEl.GetString() is { Length: > 0 } f
                ? f : "hls";
            // the stream's subtitle tracks as the server lists them.
            var subtitles = SourcesClient.ParseSubtitles(root);
            FileLog.Append(LogFile, $"resolve {id} E{episode} answered by {answeredBy} format={format} subtitles={subtitles.Count} " +
                                    $"turkishAudio={hasTurkishAudio} headers=[{string.Join(",", headers.Keys)}]");

            return new SourceWalk(chain, new SourceStream
            {
                Source = answeredBy, Url = url, Urls = new[] { url }, Headers = headers,
                NextEpisode = next, EpisodeCount = epCount, HasTurkishAudio = hasTurkishAudio,
                Format = format, Subtitles = subtitles
            });
        }
        catch (Exception ex) when (ex is not OperationCanceledException || !ct.IsCancellationRequested)
        {
            FileLog.Append(LogFile, $"resolve {id} E{episode} failed: {ex.Message}"); return new SourceWalk(chain, null);
        }
    }
}
