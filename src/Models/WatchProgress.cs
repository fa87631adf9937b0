using System.Text.Json.Serialization;

namespace Renteno.Models;

/// <summary>
/// How far one title was watched: the last episode played and the position in it. One entry
/// per title (see Storage/WatchRecorder.cs).
/// </summary>
public sealed class WatchProgress
{
    public string ImdbId { get; set; } = "";

    /// <summary>
    /// "movie" or "tv".
    /// </summary>
    public string Type { get; set; } = "movie";

    public int Season { get; set; }

    public int Episode { get; set; }

    public long PositionMs { get; set; }

    public long DurationMs { get; set; }

    /// <summary>
    /// Unix milliseconds of the last write.
    /// </summary>
    public long UpdatedAt { get; set; }

    /// <summary>
    /// The watched part, 0 to 1; 0 while the duration is unknown.
    /// </summary>
    [JsonIgnore]
    public double Fraction => DurationMs > 0 ? Math.Clamp((double)PositionMs / DurationMs, 0, 1) : 0;

    [JsonIgnore]
    public bool IsSeries => Type == "tv";
}
