namespace Renteno.Storage;

/// <summary>
/// The channel the app opens on, when it opens on TV.
///
/// Kept as the account id and the channel's own id rather than as a URL — a saved address
/// is the thing that can go stale, not the thing worth keeping.
/// </summary>
public sealed record StartupChannel(string AccountId, string StreamId, string Name);

/// <summary>
/// The decision on fresh start, kept away from the window so the tests watch it choose.
///
/// "Open on TV" means a channel was chosen and IPTV is the start page — both, because a
/// picked channel under any other start page is just something the user left onscreen.
/// </summary>
public static class StartupChannelRules
{
    /// <summary>Whether the app should put the player straight up on this start.</summary>
    public static bool ShouldPlay(bool startPageIsIptv, StartupChannel channel,
                                  bool accountExists, bool iptvLocked) =>
        startPageIsIptv && channel != null && accountExists && !iptvLocked;

    /// <summary>
    /// The category to land on for a playing channel: its own when it is being shown, "All"
    /// when hiding has taken its category and All is showing, nothing otherwise.
    /// </summary>
    public static string? LandingCategory(string channelCategory,
        IReadOnlyCollection<string> shownCategoryIds, string allId) =>
        shownCategoryIds.Contains(channelCategory) ? channelCategory
        : shownCategoryIds.Contains(allId) ? allId
        : null;

    /// <summary>What to show next to the checkbox — the saved name and its account, or <paramref name="none"/> when either is missing.</summary>
    public static string Label(StartupChannel channel, string accountName, string none) =>
        channel != null && accountName != null ? $"{channel.Name} · {accountName}" : none;

    /// <summary>The file form. Stable, so a rename of these fields is an edit rather than a guess.</summary>
    public static string Format(StartupChannel channel) =>
        System.Text.Json.JsonSerializer.Serialize(new Dictionary<string, string>
        {
            ["account"] = channel.AccountId,
            ["stream"] = channel.StreamId,
            ["name"] = channel.Name
        });

    /// <summary>Null for anything that is not a channel — an empty or blank text included.</summary>
    public static StartupChannel Parse(string text)
    {
        // Blank text means no channel, never an error.
        if (string.IsNullOrWhiteSpace(text)) return null;

        try
        {
            var entries = System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, string>>(text);

            // Both ids must be present and non-empty; a missing name alone is allowed.
            if (entries == null ||
                !entries.TryGetValue("account", out var account) ||
                !entries.TryGetValue("stream", out var stream) ||
                string.IsNullOrEmpty(account) || string.IsNullOrEmpty(stream))
                return null;

            // A missing name becomes empty, so Label still shows " · account".
            return new StartupChannel(account, stream,
                entries.TryGetValue("name", out var name) ? name : "");
        }
        catch (System.Text.Json.JsonException)
        {
            // Only malformed JSON is caught; valid JSON of another shape, such as an array, also
            // throws JsonException here.
            return null;
        }
    }
}
