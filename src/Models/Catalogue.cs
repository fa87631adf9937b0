namespace Renteno.Models;

/// <summary>
/// What a category grid lists: the titles of one genre, the latest titles of a type, or the
/// latest episodes.
/// </summary>
public enum CategoryKind
{
    Genre,
    Latest,
    Episodes,
}

/// <summary>
/// One newly released episode as the latest-episodes grid shows it: the series it belongs to and
/// the episode's still.
/// </summary>
public sealed record EpisodeCard(string ImdbId, string Title, string? StillUrl);
