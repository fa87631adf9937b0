using Renteno.Models;

namespace Renteno.Storage;

/// <summary>Durable watch tracking, written through <see cref="WatchStore"/>. A finished episode
/// rolls over into its successor, which is recorded at position 0. Anything nearly finished that
/// has no successor is retired. A play shorter than the minimum position is not recorded.</summary>
public static class WatchRecorder
{
    private const double ThresholdFraction = 0.95;
    private const long MinPositionMs = 10_000;

    public static void Record(string imdbId, string type, int season, int episode,
        long positionMs, long durationMs, IReadOnlyList<SeasonInfo>? seasons = null)
    {
        // No duration means no fraction can be computed, so nothing is written or removed.
        if (string.IsNullOrEmpty(imdbId) || durationMs <= 0) return;
        // The threshold is checked before the minimum position, so a very short title played
        // nearly to the end still rolls over or is retired. Example: 57,000 of 60,000 ms is
        // exactly 0.95.
        if ((double)positionMs / durationMs >= ThresholdFraction)
        {
            // Films never roll over; a tv episode whose season list is missing also has no
            // successor and is removed.
            var next = type == "tv" ? NextEpisode(season, episode, seasons) : null;
            if (next is (var nextSeason, var nextEpisode))
            {
                // The successor keeps the finished episode's duration, since its own is not known
                // yet.
                WatchStore.Put(new WatchProgress
                {
                    ImdbId = imdbId, Type = type, Season = nextSeason, Episode = nextEpisode,
                    PositionMs = 0, DurationMs = durationMs, UpdatedAt = Now(),
                });
            }
            else
            {
                WatchStore.Remove(imdbId);
            }
            return;
        }
        // Plays under 10 seconds leave any existing entry untouched rather than overwriting it.
        if (positionMs < MinPositionMs) return;
        WatchStore.Put(new WatchProgress
        {
            ImdbId = imdbId, Type = type, Season = season, Episode = episode,
            PositionMs = positionMs, DurationMs = durationMs, UpdatedAt = Now(),
        });
    }

    /// <summary>The episode after <paramref name="season"/>/<paramref name="episode"/>, rolling
    /// into the next season at its end; null when the run is over (or unknown).</summary>
    public static (int Season, int Episode)? NextEpisode(int season, int episode,
        IReadOnlyList<SeasonInfo>? seasons) => Step(season, episode, 1, seasons);

    /// <summary>The episode <paramref name="delta"/> away from <c>season</c>/<c>episode</c>,
    /// rolling across season joins either way; null at either end of the run, or when the run's
    /// shape is unknown.</summary>
    public static (int Season, int Episode)? Step(int season, int episode, int delta,
        IReadOnlyList<SeasonInfo>? seasons)
    {
        if (seasons is null || seasons.Count == 0) return null;
        // Seasons are flattened into one ordered run, skipping empty seasons, so stepping crosses
        // season joins. Example: seasons 1 (3 eps) and 2 (2 eps) give S1E1..S1E3, S2E1, S2E2;
        // delta 1 from S1E3 is S2E1.
        var all = seasons.Where(s => s.Episodes > 0)
            .OrderBy(s => s.Season)
            .SelectMany(s => s.PlayableEpisodes.Select(e => (s.Season, Episode: e)))
            .ToList();
        var here = all.FindIndex(p => p.Season == season && p.Episode == episode);
        // An episode outside the known run yields null rather than a guess.
        if (here < 0) return null;
        var there = here + delta;
        return there >= 0 && there < all.Count ? all[there] : null;
    }

    public static long StoredPosition(string imdbId, int? season, int? episode)
        => Storage.SecureStorage.Shared.StoredPosition(imdbId, season, episode);

    private static long Now() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
}
