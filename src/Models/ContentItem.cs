namespace Renteno.Models;

/// <summary>
/// One title as a card shows it: a film or series of the catalogue, an anime or short title, or
/// an IPTV entry turned into the same shape (see ViewModels/IptvCards.cs).
/// </summary>
public sealed class ContentItem
{
    /// <summary>
    /// The title's id: an IMDb id for the catalogue, the synthetic id for IPTV entries.
    /// </summary>
    public string ImdbId { get; set; } = "";

    public string Title { get; set; } = "";

    public string? Year { get; set; }

    /// <summary>
    /// "movie" or "tv".
    /// </summary>
    public string Type { get; set; } = "movie";

    public string? PosterUrl { get; set; }

    /// <summary>
    /// Already formatted for display, e.g. "8.3"; null when there is none.
    /// </summary>
    public string? ImdbRating { get; set; }

    public bool HasTurkishAudio { get; set; }

    public bool HasTurkishSubtitle { get; set; }

    public bool HasTurkishOriginal { get; set; }

    public bool IsAnime { get; set; }

    public bool IsShort { get; set; }

    /// <summary>
    /// A short shelf's own tag, drawn on the card; null for none.
    /// </summary>
    public string? ShelfBadge { get; set; }

    /// <summary>
    /// The channel the title comes from, drawn under its card in a category; null when there is none.
    /// </summary>
    public string? Channel { get; set; }

    public bool IsSeries => Type == "tv";

    public bool HasRating => !string.IsNullOrEmpty(ImdbRating);
}
