namespace Renteno.Models;

/// <summary>A POP slot and the short-lived ticket that authorises spending it.</summary>
public sealed record PopAssignment(string PopId, string Ticket, long TicketExpMs);

/// <summary>
/// One season and its episodes.
/// </summary>
public sealed class SeasonEpisodes
{
    public int Season { get; set; }

    public string ImdbId { get; set; } = "";

    /// <summary>
    /// Starts as an empty list, so an unfilled season has no episodes rather than null.
    /// </summary>
    public List<EpisodeInfo> Episodes { get; set; } = new();
}
