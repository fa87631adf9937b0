using System.Net.Http;
using System.Text.Json;
using Renteno.Config;
using Renteno.Helpers;
using Renteno.Models;

namespace Renteno.Network;

/// <summary>
/// Client for the app's movie and series catalogue: the titles of a genre, the latest titles of a
/// type and the latest episodes, a page at a time.
/// </summary>
public static class ApiClient
{
    const string LogFile = "catalogue.log";

    /// <summary>
    /// Titles per page of the latest titles; CategoryView's page size for Latest matches it.
    /// </summary>
    public const int TrendingLimit = 100;

    static readonly HttpClient Http = AppApi.Client(20);
    static readonly JsonSerializerOptions JsonOpts = new() { PropertyNameCaseInsensitive = true };

    static string Viewer => "&locale=" + AppConfig.ContentLocale;

    /// <summary>
    /// The genre sections of a type ("movie" or "tv"), each with one page of its titles; a genre id
    /// the server knows narrows the answer to that genre. Null when the server is unreachable.
    /// </summary>
    public static async Task<List<GenreSection>?> FetchGenreAsync(string type, int genreId, int limit, int offset)
    {
        var dto = await GetJsonAsync<SectionsDto>(
            $"/sections?type={type}&genre={genreId}&limit={limit}&offset={offset}{Viewer}").ConfigureAwait(false);
        // A section without a TMDB id is known by its name only, so its TmdbId stays 0.
        return dto?.Sections.Select(s => new GenreSection
        {
            Name = s.Name,
            TmdbId = s.TmdbId ?? 0,
            Items = s.Items.Select(i => i.ToItem()).ToList(),
        }).ToList();
    }

    /// <summary>
    /// One page of the type's latest titles, newest first. Null when the server is unreachable.
    /// </summary>
    public static async Task<List<ContentItem>?> FetchTrendingAsync(string type, int offset)
        => (await GetJsonAsync<PageDto>($"/latest?type={type}&limit={TrendingLimit}&offset={offset}{Viewer}").ConfigureAwait(false))?
            .Items.Select(i => i.ToItem()).ToList();

    /// <summary>
    /// One page of the newest episodes across series. Null when the server is unreachable.
    /// </summary>
    public static async Task<List<EpisodeCard>?> FetchLatestEpisodesAsync(int limit, int offset)
        => (await GetJsonAsync<EpisodesDto>($"/latest-episodes?limit={limit}&offset={offset}{Viewer}").ConfigureAwait(false))?
            .Items.Select(e => new EpisodeCard(e.Id, e.Title, e.StillUrl)).ToList();

    /// <summary>
    /// Any failure, including a timeout or bad JSON, is logged and turned into null; a JSON body of
    /// null also yields null.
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

    sealed class ItemDto
    {
        public string Id { get; set; } = "";
        public string Title { get; set; } = "";
        public int? Year { get; set; }
        public string? PosterUrl { get; set; }
        public string? Rating { get; set; }
        /// <summary>"movie" or "tv".</summary>
        public string Type { get; set; } = "movie";
        public bool HasTurkishAudio { get; set; }
        public bool HasTurkishSubtitle { get; set; }
        public bool HasTurkishOriginal { get; set; }
        public string? Channel { get; set; }

        public ContentItem ToItem() => new()
        {
            ImdbId = Id,
            Title = Title,
            Year = Year?.ToString() ?? "",
            Type = Type,
            PosterUrl = PosterUrl,
            ImdbRating = Rating,
            HasTurkishAudio = HasTurkishAudio,
            HasTurkishSubtitle = HasTurkishSubtitle,
            HasTurkishOriginal = HasTurkishOriginal,
            Channel = Channel,
        };
    }

    sealed class SectionDto
    {
        public int? TmdbId { get; set; }
        public string Name { get; set; } = "";
        public List<ItemDto> Items { get; set; } = new();
    }

    sealed class SectionsDto
    {
        public List<SectionDto> Sections { get; set; } = new();
    }

    sealed class PageDto
    {
        public List<ItemDto> Items { get; set; } = new();
    }

    sealed class EpisodeDto
    {
        public string Id { get; set; } = "";
        public string Title { get; set; } = "";
        public string? StillUrl { get; set; }
    }

    sealed class EpisodesDto
    {
        public List<EpisodeDto> Items { get; set; } = new();
    }
}
