namespace Renteno.Models;

/// <summary>
/// A title's page: what a detail view and the player read about one title.
/// </summary>
public sealed class TitleDetail
{
    public string ImdbId { get; set; } = "";

    /// <summary>
    /// "movie" or "tv".
    /// </summary>
    public string Type { get; set; } = "movie";

    public string Title { get; set; } = "";

    public string Year { get; set; } = "";

    public string Overview { get; set; } = "";

    public string? PosterUrl { get; set; }

    public string? BackdropUrl { get; set; }

    public string? ImdbRating { get; set; }

    /// <summary>
    /// The mark shown before the rating, naming where it comes from.
    /// </summary>
    public string? RatingSource { get; set; }

    public List<string> Genres { get; set; } = new();

    public List<CastMember> Cast { get; set; } = new();

    /// <summary>
    /// Empty for a film.
    /// </summary>
    public List<SeasonInfo> Seasons { get; set; } = new();

    /// <summary>
    /// A ready meta line that replaces the one built from year, seasons and genres.
    /// </summary>
    public string? MetaOverride { get; set; }
}

/// <summary>
/// One season of a series: its number and which episodes it holds.
/// </summary>
public sealed class SeasonInfo
{
    public int Season { get; set; }

    /// <summary>
    /// The highest episode number, so a season with gaps reports more than it holds.
    /// </summary>
    public int Episodes { get; set; }

    /// <summary>
    /// The numbers actually listed; null when only the count is known.
    /// </summary>
    public List<int>? EpisodeNumbers { get; set; }

    /// <summary>
    /// The episodes that can be played, ascending (the order the episode picker relies on): the
    /// listed numbers, or 1 to <see cref="Episodes"/> when none are listed.
    /// </summary>
    public IReadOnlyList<int> PlayableEpisodes =>
        EpisodeNumbers is { } listed ? listed.Distinct().Order().ToList() : Enumerable.Range(1, Episodes).ToList();
}

/// <summary>
/// One person of a title's cast.
/// </summary>
public sealed class CastMember
{
    public string Name { get; set; } = "";

    /// <summary>
    /// Billing order, 0 first.
    /// </summary>
    public int Order { get; set; }

    /// <summary>
    /// TMDB's person id; zero when the person has no page.
    /// </summary>
    public int PersonId { get; set; }
}
