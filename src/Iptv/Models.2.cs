/*
 * Carries the details of one title, with episodes grouped by season number, and an exception
 * tagged with the kind of provider failure.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Renteno.Iptv;

public sealed record IptvDetails(
    string? Plot,
    string? Cover,
    string? Backdrop,
    IReadOnlyList<string> Genres,
    string? Rating,
    string? Year,
    IReadOnlyDictionary<int, IReadOnlyList<IptvEpisode>> Episodes,
    string? TmdbId = null,
    IReadOnlyList<string>? Cast = null
)
{
    /// <summary>
    /// Has no genres, episodes or cast, so Seasons is empty and Episode gives null.
    /// </summary>
    public static readonly IptvDetails Empty = new(
        null,
        null,
        null,
        Array.Empty<string>(),
        null,
        null,
        new Dictionary<int, IReadOnlyList<IptvEpisode>>(),
        null
    );

    public IReadOnlyList<string> CastNames => Cast ?? Array.Empty<string>();

    /// <summary>
    /// Sorted ascending, so season keys {3, 1} give [1, 3].
    /// </summary>
    public IReadOnlyList<int> Seasons =>
        Episodes.Keys.OrderBy(s => s).ToList();

    /// <summary>
    /// Null when the season is missing or none of its episodes has that number; with duplicate
    /// numbers the first listed wins.
    /// </summary>
    public IptvEpisode? Episode(int season, int number) =>
        !Episodes.TryGetValue(season, out var list)
            ? null
            : list.FirstOrDefault(e => e.Number == number);
}

/// <summary>
/// A failure talking to the provider, with its kind.
/// </summary>
public sealed class IptvException(IptvFailure failure, string? message = null) : Exception(message ?? failure.ToString())
{
    public IptvFailure Failure => failure;
}
