using System.Text.RegularExpressions;

namespace Renteno.Music;

/// <summary>
/// Pure music rules: the album id format, duration formatting, the queue step
/// and the home hero choice.
/// </summary>
public static partial class MusicRules
{
    /// <summary>An album id is "mu" plus 11 URL-safe base64 characters.</summary>
    public static bool IsMusicId(string? id) =>
        id != null && id.Length == 13 && MusicIdPattern().IsMatch(id);

    /// <summary>
    /// The explicit length check rejects a trailing newline before the regex runs, since "$" also
    /// matches just before a final "\n".
    /// </summary>
    [GeneratedRegex("^mu[A-Za-z0-9_-]{11}$")]
    private static partial Regex MusicIdPattern();

    /// <summary>
    /// Without hand picks, the hero shows this many albums, shuffled out of
    /// the newest pool.
    /// </summary>
    public const int HeroFallbackCount = 5;
    public const int HeroFallbackPool = 30;

    /// <summary>
    /// A track length for the track list: 54 → "0:54", 3725 → "1:02:05".
    /// </summary>
    public static string FormatDuration(int seconds)
    {
        // Zero, negative or unknown lengths show as an empty cell rather than "0:00".
        if (seconds <= 0) return "";
        // 3725 gives 1 hour, 2 minutes, 5 seconds; minutes and seconds are padded only when an
        // hour part precedes them.
        int hours = seconds / 3600, minutes = (seconds % 3600) / 60, secs = seconds % 60;
        return hours > 0 ? $"{hours}:{minutes:00}:{secs:00}" : $"{minutes}:{secs:00}";
    }

    /// <summary>
    /// The track after <paramref name="current"/>, or null at the end of the
    /// album.
    /// </summary>
    public static int? NextIndex(int count, int current) =>
        current >= 0 && current + 1 < count ? current + 1 : null;

    /// <summary>
    /// What the home hero slider shows. The hand picks win; without them, five
    /// of the newest thirty albums, shuffled.
    /// <paramref name="random"/> is injected so the shuffle can be fixed.
    /// </summary>
    public static IReadOnlyList<MusicItem> HeroSlides(
        IReadOnlyList<MusicItem> picks, IReadOnlyList<MusicItem> latest, Random random)
    {
        // A null picks list falls through to the shuffled fallback, the same as an empty one.
        if (picks is { Count: > 0 }) return picks;
        var pool = latest.Take(HeroFallbackPool).ToList();
        // Fisher-Yates.
        for (int i = pool.Count - 1; i > 0; i--)
        {
            // Next(i + 1) returns 0..i inclusive, so element i may stay in place, which keeps
            // every order equally likely.
            int j = random.Next(i + 1);
            (pool[i], pool[j]) = (pool[j], pool[i]);
        }
        // With fewer than five albums in the pool, all of them are returned.
        return pool.Take(HeroFallbackCount).ToList();
    }
}
