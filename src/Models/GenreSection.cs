namespace Renteno.Models;

/// <summary>
/// One genre row of a catalogue listing with the titles it holds.
/// </summary>
public sealed class GenreSection
{
    public string Name { get; set; } = "";

    /// <summary>
    /// The genre's TMDB id; 0 for a genre known by its name only.
    /// </summary>
    public int TmdbId { get; set; }

    public List<ContentItem> Items { get; set; } = new();
}
