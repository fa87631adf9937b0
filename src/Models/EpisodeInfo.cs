namespace Renteno.Models;

/// <summary>
/// One episode of a season.
/// </summary>
public sealed class EpisodeInfo
{
    public int Episode { get; set; }

    public string? Name { get; set; }

    public string? Overview { get; set; }

    public string? StillUrl { get; set; }

    /// <summary>
    /// Null when the length is not known.
    /// </summary>
    public int? Runtime { get; set; }

    public string? AirDate { get; set; }
}
