namespace Renteno.Models;

/// <summary>
/// The latest episode of a series that has aired.
/// </summary>
public sealed record AiredEpisode(int Season, int Episode);
