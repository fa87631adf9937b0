namespace Renteno.Network;

/// <summary>
/// The title being played, for the Referrals watch check. <see cref="ReferralClient.Beat"/> sends
/// played-time beats for it.
/// </summary>
public sealed record WatchSubject(string Kind, string RefId, int? Season = null, int? Episode = null, string? Name = null);
