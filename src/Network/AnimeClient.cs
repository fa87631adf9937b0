/*
 * Fetches the anime catalogue from the app API and maps its JSON into ContentItem, BrowseData,
 * TitleDetail and SourceWalk models. Listing calls go through GetJsonAsync, which logs any failure
 * to the anime log and returns null, so callers check for null instead of catching exceptions.
 * Search answers pass through a cache keyed by request path. The detail fetch reads the body once
 * and parses it two ways: as a typed DetailDto, and through SourcesClient for the source options.
 * Episode resolution uses a second HttpClient, and every failure except a cancellation the caller
 * requested becomes a walk with no stream.
 */
using System.Net.Http;
using System.Text.Json;
using Renteno.Config;
using Renteno.Helpers;
using Renteno.Models;

namespace Renteno.Network;

/// <summary>
/// Client for the app's anime catalogue: home sections, featured titles, pages, search,
/// title details with their sources, and the resolution of single episodes to a stream.
/// </summary>
public static class AnimeClient
{
    /// <summary>
    /// Every failure line and resolve trace in this class is appended to this log file.
    /// </summary>
    const string LogFile = "anime.log";
    /// <summary>
    /// Sent as the limit of each FetchPageAsync request, so callers can step the offset by this
    /// amount from one page to the next.
    /// </summary>
    public const int PageSize = 40;

    // Searches repeat as the query reshapes; answers are kept per request path.
    static readonly SearchAnswerCache<ContentItem> SearchAnswers = new(null, 64, null);

    // The viewer's standing prefs ride along with every listing request.
    static string Viewer => "&locale=" + AppConfig.ContentLocale + SourcePrefs.Param;

    /// <summary>
    /// Returns null when the request or parse fails. Each section's Id becomes its AnimeCategory,
    /// the episode-card list is always empty and the last argument is null.
    /// </summary>
    public static async Task<BrowseData?> FetchSectionsAsync(int rowLimit)
    {
        var dto = await GetJsonAsync<SectionsDto>($"/sections?type=anime&limit={rowLimit}{Viewer}").ConfigureAwait(false);
        if (dto == null) return null;
        return new BrowseData(
            dto.Sections.Select(s => new GenreSection
            {
                Name = s.Name,
                AnimeCategory = s.Id,
                Items = s.Items.Select(i => i.ToItem()).ToList(),
            }).ToList(),
            dto.Latest.Select(i => i.ToItem()).ToList(),
            new List<EpisodeCard>(),
            null);
    }

    /// <summary>
    /// Returns null on any request or parse failure, otherwise the hero items mapped through
    /// ItemDto.ToItem.
    /// </summary>
    public static async Task<List<ContentItem>?> FetchHeroAsync()
        => (await GetJsonAsync<PageDto>("/hero?type=anime" + Viewer).ConfigureAwait(false))?
            .Items.Select(i => i.ToItem()).ToList();

    public static async Task<List<ContentItem>?> FetchPageAsync(string? category, int offset)
    {
        // The offset is passed through unchanged. For example, offset 80 with PageSize 40 asks for
        // the third page.
        var q = $"limit={PageSize}&offset={offset}{Viewer}";
        // A null category lists the latest titles. Any other value is escaped and sent as the
        // genre of a category listing.
        var dto = await GetJsonAsync<PageDto>(category == null
            ? $"/latest?type=anime&{q}"
            : $"/category?type=anime&genre={Uri.EscapeDataString(category)}&{q}")
            .ConfigureAwait(false);
        return dto?.Items.Select(i => i.ToItem()).ToList();
    }

    public static Task<List<ContentItem>> SearchAsync(string query, int limit = 20)
    {
        // The path is built before the cache lookup because it is also the cache key. The same
        // query, limit and locale share one entry, and a locale change gives a new key. Unlike the
        // listing calls, it carries the locale but not SourcePrefs.Param.
        var path = $"/search?type=anime&q={Uri.EscapeDataString(query)}&limit={limit}&locale={Uri.EscapeDataString(AppConfig.ContentLocale)}";
        return SearchAnswers.GetOrFetchAsync(path, async () =>
        {
            var dto = await GetJsonAsync<PageDto>(path).ConfigureAwait(false);
            return dto?.Items.Select(i => i.ToItem()).ToList();
        });
    }

    // A row's worth at a time — never the whole watchlist under one URL.
    const int ItemsCap = 200;

    public static async Task<List<ContentItem>?> FetchItemsAsync(IEnumerable<string> ids)
    {
        // At most 200 ids are sent and any beyond that are dropped. An empty input returns an
        // empty list without a request.
        var list = ids.Take(ItemsCap).ToList();
        if (list.Count == 0) return new List<ContentItem>();
        // The ids are joined with commas and escaped as one value, so each comma is sent as %2C.
        var q = $"ids={Uri.EscapeDataString(string.Join(",", list))}&locale={Uri.EscapeDataString(AppConfig.ContentLocale)}";
        var dto = await GetJsonAsync<ItemsDto>($"/items?{q}").ConfigureAwait(false);
        return dto?.Anime.Select(i => i.ToItem()).ToList();
    }

    /// <summary>
    /// Drops the source options. It returns null whenever the combined fetch fails.
    /// </summary>
    public static async Task<TitleDetail?> FetchDetailAsync(string id, string? locale = null)
        => (await FetchDetailWithSourcesAsync(id, locale).ConfigureAwait(false))?.Detail;

    public static async Task<(TitleDetail Detail, List<SourceOption> Sources)?> FetchDetailWithSourcesAsync(
        string id, string? locale = null)
    {
        // An explicit locale overrides AppConfig.ContentLocale for this request only.
        var path = $"/title/{Uri.EscapeDataString(id)}?locale={Uri.EscapeDataString(locale ?? AppConfig.ContentLocale)}";
        DetailDto? dto;
        List<SourceOption> sources;
        try
        {
            // The body is read once as a string so the typed deserialize and the JsonDocument
            // parse see the same payload. A failure in either step is logged and gives null.
            var json = await Http.GetStringAsync(AppConfig.AppApiUrl + path).ConfigureAwait(false);
            dto = JsonSerializer.Deserialize<DetailDto>(json, JsonOpts);
            using var doc = JsonDocument.Parse(json);
            sources = SourcesClient.ParseSources(doc.RootElement);
        }
        catch (Exception ex)
        {
            FileLog.Append(LogFile, $"GET {path} failed: {ex.Message}");
            return null;
        }
        // A body holding the JSON literal null deserializes to null and ends here.
        if (dto == null) return null;
        // Only the exact Kind "series" counts as a series, and anything else is shown as a movie.
        // When the field is absent, DetailDto's default makes it a series.
        var series = dto.Kind == "series";
        var year = dto.Year?.ToString() ?? "";
        var meta = new List<string>();
        if (year.Length > 0) meta.Add(year);
        if (series)
        {
            // Chooses the singular or plural format. A count of 1 uses AnimeSeasonOne and a count
            // of 3 fills AnimeSeasonMany with 3. Zero or a missing count adds nothing.
            if (dto.SeasonCount is > 0) meta.Add(string.Format(
                dto.SeasonCount == 1 ? Localized.Ui.AnimeSeasonOne : Localized.Ui.AnimeSeasonMany,
                dto.SeasonCount));
            if (dto.EpisodeTotal is > 0) meta.Add(string.Format(
                dto.EpisodeTotal == 1 ? Localized.Ui.AnimeEpisodeOne : Localized.Ui.AnimeEpisodeMany,
                dto.EpisodeTotal));
        }
        // Up to three non-blank genres follow the year and counts. For example, 2019, 2 seasons,
        // 24 episodes, Action and Drama are joined with "  ·  " into MetaOverride.
        meta.AddRange(dto.Genres.Where(g => !string.IsNullOrWhiteSpace(g)).Take(3));
        // The API id goes into ImdbId and a missing TmdbId becomes 0. Seasons with no episodes are
        // dropped. Episodes holds the highest number, so [1, 2, 5] gives 5, while EpisodeNumbers
        // keeps the actual list.
        var detail = new TitleDetail
        {
            ImdbId = dto.Id,
            TmdbId = dto.TmdbId ?? 0,
            Type = series ? "tv" : "movie",
            Year = year,
            PosterUrl = dto.PosterUrl,
            BackdropUrl = dto.BackdropUrl,
            Title = dto.Title,
            Overview = dto.Overview ?? "",
            Genres = dto.Genres,
            Seasons = series
                ? dto.Seasons.Where(s => s.Episodes.Count > 0)
                      .Select(s => new SeasonInfo { Season = s.Season, Episodes = s.Episodes.Max(), EpisodeNumbers = s.Episodes })
                      .ToList()
                : new List<SeasonInfo>(),
            MetaOverride = string.Join("  ·  ", meta),
            ImdbRating = dto.Rating,
            RatingSource = "TMDB",
        };
        return (detail, sources);
    }

    // Resolves one episode to a playable stream. Any failure yields a walk with no stream;
    // only a cancellation requested by the caller propagates.
    public static async Task<SourceWalk?> ResolveWalkAsync(
        string id, int season, int episode, string? source = null, CancellationToken ct = default)
    {
        // Returned on every failure path: no options, no stream, and index -1.
        var empty = new SourceWalk(new List<SourceOption>(), null, -1);
        // The source parameter is appended only when a non-empty source is given.
        var q = string.IsNullOrEmpty(source) ? "" : "&source=" + Uri.EscapeDataString(source!);
        try
        {
            using var resp = await ResolveHttp.GetAsync(
                $"{AppConfig.AppApiUrl}/play/{Uri.EscapeDataString(id)}?season={season}&episode={episode}{q}", ct)
                .ConfigureAwait(false);
            // The status is logged before the success check, so failing statuses are recorded as
            // well.
            FileLog.Append(LogFile, $"resolve {id} S{season}E{episode} -> {(int)resp.StatusCode}");
            if (!resp.IsSuccessStatusCode) return empty;
            using var doc = JsonDocument.Parse(await resp.Content.ReadAsStringAsync(ct).ConfigureAwait(false));
            var root = doc.RootElement;
            // A missing or empty url yields the empty walk. A non-string url makes GetString
            // throw, which the catch below also turns into the empty walk.
            if (!root.TryGetProperty("url", out var urlProp) || urlProp.GetString() is not { Length: > 0 } url)
                return empty;
            // Header names match case-insensitively, non-string values are skipped, and a later
            // duplicate name overwrites an earlier one.
            var hdr = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (root.TryGetProperty("headers", out var headers) && headers.ValueKind == JsonValueKind.Object)
                foreach (var p in headers.EnumerateObject())
                    if (p.Value.ValueKind == JsonValueKind.String && p.Value.GetString() is { } hv)
                        hdr[p.Name] = hv;
            // The audio variants in the api's order, each with its quality renditions;
            // a repeated id is skipped.
            var audio = new List<AudioVariant>();
            // An audio entry is kept only if it is an object with a non-empty id and url whose id
            // has not appeared before. The first occurrence wins.
            if (root.TryGetProperty("audio", out var av) && av.ValueKind == JsonValueKind.Array)
                foreach (var e in av.EnumerateArray())
                    if (e.ValueKind == JsonValueKind.Object
                        && e.TryGetProperty("id", out var idP) && idP.GetString() is { Length: > 0 } aid
                        && e.TryGetProperty("url", out var uP) && uP.GetString() is { Length: > 0 } variantUrl
                        && !audio.Any(v => v.Id == aid))
                    {
                        // A missing label, or one that is JSON null, becomes an empty string.
                        var label = e.TryGetProperty("label", out var lp) ? lp.GetString() ?? "" : "";
                        var renditions = new List<Renteno.Playback.AnimeRendition>();
                        // A rendition needs an object whose quality fits in a 32-bit integer and
                        // whose url is non-empty. Other entries are skipped before the list is
                        // passed to AnimeQuality.Normalize.
                        if (e.TryGetProperty("qualities", out var qs) && qs.ValueKind == JsonValueKind.Array)
                            foreach (var rq in qs.EnumerateArray())
                                if (rq.ValueKind == JsonValueKind.Object
                                    && rq.TryGetProperty("quality", out var qp)
                                    && qp.ValueKind == JsonValueKind.Number && qp.TryGetInt32(out var qv)
                                    && rq.TryGetProperty("url", out var up)
                                    && up.GetString() is { Length: > 0 } u)
                                    renditions.Add(new Renteno.Playback.AnimeRendition(qv, u));
                        audio.Add(new AudioVariant(aid, label, variantUrl, Renteno.Playback.AnimeQuality.Normalize(renditions)));
                    }
            // Subtitle parsing is delegated to SourcesClient, which reads the same root element.
            var subtitles = SourcesClient.ParseSubtitles(root);
            FileLog.Append(LogFile, $"  audio [{string.Join(",", audio.Select(v => v.Id))}] subtitles [{string.Join(",", subtitles.Select(s => s.Language))}]");
            // The source name echoed by the API, or an empty string when it is absent or empty.
            var picked = root.TryGetProperty("source", out var srcProp)
                && srcProp.GetString() is { Length: > 0 } src ? src : "";
            // Urls holds only the single resolved url.
            var resolvedStream = new SourceStream
            {
                Source = picked, Url = url, Urls = new[] { url }, Headers = hdr,
                Subtitles = subtitles, AudioVariants = audio,
            };
            // Even on success the option list is empty and the index is -1. The result travels in
            // the stream.
            return new SourceWalk(new List<SourceOption>(), resolvedStream, -1);
        }
        catch (Exception ex) when (!(ex is OperationCanceledException && ct.IsCancellationRequested))
        {
            // Thanks to the filter, an OperationCanceledException reaches this point only when the
            // caller's token was not cancelled, for example from the client's own timeout. It is
            // logged and returns the empty walk, while the caller's cancellation propagates.
            FileLog.Append(LogFile, $"resolve {id} S{season}E{episode} failed: {ex.Message}");
            return empty;
        }
    }

    /// <summary>
    /// Listing and detail calls use Http. Episode resolution uses ResolveHttp, which is built with
    /// a different argument.
    /// </summary>
    static readonly HttpClient Http = AppApi.Client(20);
    static readonly HttpClient ResolveHttp = AppApi.Client(30);
    /// <summary>
    /// Case-insensitive matching lets JSON property names map to the PascalCase properties
    /// regardless of case.
    /// </summary>
    static readonly JsonSerializerOptions JsonOpts = new() { PropertyNameCaseInsensitive = true };

    /// <summary>
    /// Shared by the listing calls. Transport errors, non-success statuses (GetStringAsync throws
    /// on them) and parse errors are all logged and return null.
    /// </summary>
    static async Task<T?> GetJsonAsync<T>(string path) where T : class
    {
        try
        {
            var json = await Http.GetStringAsync(AppConfig.AppApiUrl + path).ConfigureAwait(false);
            return JsonSerializer.Deserialize<T>(json, JsonOpts);
        }
        catch (Exception ex)
        {
            FileLog.Append(LogFile, $"GET {path} failed: {ex.Message}");
            return null;
        }
    }

    /// <summary>
    /// One catalogue entry as the API sends it. ToItem turns it into the app's ContentItem.
    /// </summary>
    sealed class ItemDto
    {
        public string Id { get; set; } = "";
        /// <summary>"movie" or "series".</summary>
        public string Kind { get; set; } = "series";
        public string Title { get; set; } = "";
        public int? TmdbId { get; set; }
        public int? Year { get; set; }
        public string? PosterUrl { get; set; }
        public string? BackdropUrl { get; set; }
        public string? Rating { get; set; }
        /// <summary>
        /// Consulted only for ids that start with "tt", where "movie" or "tv" takes priority over
        /// Kind.
        /// </summary>
        public string? Type { get; set; }
        public bool HasTurkishAudio { get; set; }
        public bool HasTurkishSubtitle { get; set; }
        public bool HasTurkishOriginal { get; set; }
        public bool FourK { get; set; }

        public ContentItem ToItem()
        {
            // An ordinal "tt" prefix selects the catalogue mapping, which keeps Type and
            // HasTurkishOriginal. Every other id is mapped as anime.
            if (Id.StartsWith("tt", StringComparison.Ordinal)) return CatalogueItem();
            return AnimeItem();
        }

        ContentItem CatalogueItem() => new()
        {
            ImdbId = Id,
            TmdbId = TmdbId,
            Title = Title,
            Year = Year?.ToString() ?? "",
            Type = Type is "movie" or "tv" ? Type! : Kind == "series" ? "tv" : "movie",
            PosterUrl = PosterUrl,
            ImdbRating = Rating,
            HasTurkishAudio = HasTurkishAudio,
            HasTurkishSubtitle = HasTurkishSubtitle,
            HasTurkishOriginal = HasTurkishOriginal,
            FourK = FourK,
        };

        /// <summary>
        /// Sets HasTurkishSubtitle and IsAnime to true whatever the payload says, and ignores Type
        /// and HasTurkishOriginal.
        /// </summary>
        ContentItem AnimeItem() => new()
        {
            ImdbId = Id,
            TmdbId = TmdbId,
            Title = Title,
            Year = Year?.ToString() ?? "",
            Type = Kind == "series" ? "tv" : "movie",
            PosterUrl = PosterUrl,
            ImdbRating = Rating,
            HasTurkishAudio = HasTurkishAudio,
            HasTurkishSubtitle = true,
            FourK = FourK,
            IsAnime = true,
        };
    }

    /// <summary>
    /// A named home row. Its Id becomes the row's AnimeCategory in FetchSectionsAsync.
    /// </summary>
    sealed class SectionDto
    {
        public string Id { get; set; } = "";
        public string Name { get; set; } = "";
        public List<ItemDto> Items { get; set; } = new();
    }

    /// <summary>
    /// Payload of the sections endpoint: the latest titles plus the genre rows.
    /// </summary>
    sealed class SectionsDto
    {
        public List<ItemDto> Latest { get; set; } = new();
        public List<SectionDto> Sections { get; set; } = new();
    }

    sealed class PageDto
    {
        public List<ItemDto> Items { get; set; } = new();
    }

    /// <summary>
    /// The items endpoint returns its titles under an Anime field.
    /// </summary>
    sealed class ItemsDto
    {
        public List<ItemDto> Anime { get; set; } = new();
    }

    /// <summary>
    /// Episodes lists the episode numbers, which may have gaps. FetchDetailWithSourcesAsync takes
    /// their maximum as the count.
    /// </summary>
    sealed class SeasonDto
    {
        public int Season { get; set; }
        public List<int> Episodes { get; set; } = new();
    }

    /// <summary>
    /// Typed view of the title endpoint. The source options in the same body are parsed separately.
    /// </summary>
    sealed class DetailDto
    {
        public string Id { get; set; } = "";
        public string Kind { get; set; } = "series";
        public string Title { get; set; } = "";
        public int? TmdbId { get; set; }
        public int? Year { get; set; }
        public string? PosterUrl { get; set; }
        public string? BackdropUrl { get; set; }
        public string? Overview { get; set; }
        public int? SeasonCount { get; set; }
        public int? EpisodeTotal { get; set; }
        public List<string> Genres { get; set; } = new();
        public string? Rating { get; set; }
        public List<SeasonDto> Seasons { get; set; } = new();
    }
}
