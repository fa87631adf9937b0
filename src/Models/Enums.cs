namespace Renteno.Models;

/// <summary>
/// Sort orders a category can be shown in; the other members reorder the server list by rating or
/// year.
/// </summary>
public enum CategorySort
{
    /// <summary>
    /// The server's own arrival order
    /// </summary>
    Default,
    RatingDesc,
    RatingAsc,
    YearDesc,
    YearAsc,
}

/// <summary>
/// Where to find subtitles when the stream ships none of its own. OpenSubtitles is the multi language
/// wide net, Subsource a Turkish focused one underneath it
/// </summary>
public enum SubtitleProvider
{
    OpenSubtitles,
    Subsource,
}
