namespace Renteno.Iptv;

/// <summary>
/// Provider data older than six hours on this device is refreshed in the
/// background.
/// </summary>
public static class IptvRefreshRule
{
    public static readonly TimeSpan After = TimeSpan.FromHours(6);

    /// <summary>
    /// Due when the last load is at least <see cref="After"/> old. An account
    /// with nothing loaded is NOT due.
    /// <paramref name="lastAttemptMs"/> also backs off a failed attempt, so a
    /// provider that is down is not retried before <see cref="After"/>.
    /// </summary>
    public static bool Due(IptvAccount account, long? loadedAtMs, long lastAttemptMs, long nowMs)
    {
        // A local M3U file has no provider to fetch again.
        if (account is M3uFileAccount) return false;
        if (loadedAtMs is not { } loaded) return false;

        long window = (long)After.TotalMilliseconds;
        // When age is negative, the stamp is in the future and counts as stale, so it gets
        // refreshed.
        long age = nowMs - loaded;
        // A future stamp (clock went backwards) is not fresh.
        if (age >= 0 && age < window) return false;

        long tried = nowMs - lastAttemptMs;
        // Zero means no attempt has been recorded; a negative gap, where the clock ran backwards,
        // also allows a retry.
        return lastAttemptMs == 0 || tried < 0 || tried >= window;
    }
}
