namespace Renteno.Referral;

/// <summary>
/// One answer of the referral status call: this user's code (null before one is claimed), whether a
/// PIN is set, and the state of the user's own entry of a referrer's code with the end of its window.
/// </summary>
public sealed record ReferralStatus(string? Code, bool HasPin, string? EntryState, DateTimeOffset? WindowEndsAt);
