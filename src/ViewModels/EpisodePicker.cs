using System.Text.RegularExpressions;

namespace Renteno.ViewModels;

/// <summary>
/// Display names that are really episode-number placeholders, such as "Episode 1", "S01E04", a bare number
/// or an ordinal in one of many languages. They add nothing, because the number already has its own column.
/// </summary>
public static class EpisodeNames
{

    private const string EpisodeWords = "episode|episodes|episod|episodio|episódio|épisode|epizoda|epizod|" + "epizodas|ep|eps|e|bölüm|bolum|bölum|bolüm|blm|folge|teil|capítulo|capitulo|cap|aflevering|" + "afl|afsnit|avsnitt|jakso|odcinek|rész|resz|tập|tap|серия|серія|эпизод|епізод|الحلقة|حلقة|" + "episodul|bolim|qism|ตอนที่|ตอน|에피소드|회|화|話|话|集";

    private const string SeasonWords = "season|sezon|staffel|temporada|saison|stagione|seizoen|säsong|sæson|" + "sesong|sezona|kausi|сезон|الموسم|موسم|s";

    /// <summary>
    /// The optional 第 or 제 prefix and the trailing word let CJK forms such as "第3話" or "3화" match.
    /// The episode word may appear before or after the number.
    /// </summary>
    private static readonly Regex WordFirst = new("^(?:第|제)?\\s*(?:" + EpisodeWords + ")?\\s*[.:#№-]?\\s*(?<n>\\d{1,4})\\s*(?:" + EpisodeWords + ")?$", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

    private static readonly Regex NumberFirst = new("^(?<n>\\d{1,4})\\s*(?:\\.|st|nd|rd|th|ª|º|e|er|re|ème|-?й|-?я)?\\s*(?:" + EpisodeWords + ")$", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

    /// <summary>
    /// Forms like "S01E04", "1x04" or "01.e04". Only the episode part is compared with the number;
    /// the season digits are ignored.
    /// </summary>
    private static readonly Regex Compact = new("^s?\\d{1,3}\\s*[-.]?\\s*[ex]\\s*(?<n>\\d{1,4})$", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

    // "Season 1 - 12" style names: only the leading season block is dropped, together with the separators after it.
    private static readonly Regex SeasonPrefix = new("^(?:(?:" + SeasonWords + ")\\s*[.:#-]?\\s*\\d{1,3}|\\d{1,3}\\s*\\.?\\s*(?:" + SeasonWords + "))\\s*[,.:;|·•/–—-]*\\s*", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

    /// <summary>The column shows the number, so the name earns the row only when it says something the number doesn't.</summary>
    public static string? Real(string? name, int number, string? seriesTitle = null)
    {
        if (string.IsNullOrWhiteSpace(name))
            return null;

        var text = name.Trim();
        return IsPlaceholder(text, number, seriesTitle) ? null : text;
    }

    /// <summary>
    /// True only for names that are the number and nothing else, optionally behind the series title or a season prefix.
    /// </summary>
    public static bool IsPlaceholder(string? name, int number, string? seriesTitle = null)
    {
        if (string.IsNullOrWhiteSpace(name))
            return true;

        var normalized = Fold(name);

        // A name may repeat the series title in front of the number. Drop it, but only while something survives it.
        if (seriesTitle is { Length: > 0 } title)
        {
            var prefix = Fold(title);
            // The strict length check keeps a name that is only the series title from being folded
            // away to nothing and counted as a placeholder.
            if (prefix.Length > 0 && normalized.Length > prefix.Length && normalized.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                normalized = Fold(normalized[prefix.Length..]);
        }

        if (normalized.Length == 0)
            return true;

        if (Matches(normalized, number))
            return true;

        // What the season block leaves must be the number again for the name to be a copy of the column.
        var tail = SeasonPrefix.Replace(normalized, "", count: 1);
        // The tail must be shorter than the folded name, so a name with no season block is not
        // checked a second time. It must also be non-empty, so a bare "Season 2" is not read as
        // episode 2.
        return tail.Length > 0 && tail.Length < normalized.Length && Matches(Fold(tail), number);
    }

    private static bool Matches(string s, int number)
    {
        foreach (var pattern in new[] { WordFirst, NumberFirst, Compact })
        {
            var m = pattern.Match(s);
            // The first pattern that matches decides the result, even when its number differs from
            // the column. NumberStyles.None accepts digits only, so signs and separators never
            // parse.
            if (m.Success && int.TryParse(m.Groups["n"].Value, System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out var parsed))
                return parsed == number;
        }

        return false;
    }

    /// <summary>Drops the wrapper marks and the whitespace a name sits in before it is compared with the number.</summary>
    private static string Fold(string s) => s.Trim().Trim('[', ']', '(', ')', '.', '-', '–', '—', ':', '|', '·', '•', ',', ' ', '\t');
}

public readonly record struct EpisodeRef(int Season, int Episode);

public readonly record struct SeasonPlayable(int Season, IReadOnlyList<int> Playable);

/// <summary>
/// Which season and episode an episode picker opens on, how its seasons are marked, and how typed numbers jump.
/// </summary>
public static class EpisodePickerRules
{

    /// <summary>How many days after its newest episode aired the last season still counts as new.</summary>
    public const int NewDays = 7;

    /// <summary>
    /// The mark of a season. Only the last season gets one: New while its newest aired episode is at most a week
    /// old, otherwise Ongoing while the show is returning.
    /// </summary>
    public static SeasonBadge Badge(int season, int lastSeason, bool returning, DateOnly? newestAired, DateOnly today)
    {
        if (season != lastSeason)
            return SeasonBadge.None;

        // Only a past or same-day air date counts. With NewDays 7, an episode aired on the 1st
        // keeps the season New through the 8th.
        if (newestAired is { } aired && aired <= today && today.DayNumber - aired.DayNumber <= NewDays)
            return SeasonBadge.New;

        return returning ? SeasonBadge.Ongoing : SeasonBadge.None;
    }

    /// <summary>True while the last season of a show announces itself as on the way.</summary>
    public static bool IsReturning(string? tvStatus) => tvStatus is "Returning Series" or "In Production";

    /// <summary>
    /// The newest of a show's episode dates that is not in the future. Dates that do not parse are skipped.
    /// </summary>
    public static DateOnly? NewestAired(IEnumerable<string?> dates, DateOnly today)
    {
        DateOnly? newest = null;
        foreach (var raw in dates)
        {
            if (DateOnly.TryParseExact(raw, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var date)
                && date <= today
                && (newest is null || date > newest.Value))
            {
                newest = date;
            }
        }

        return newest;
    }

    /// <summary>The episode the picker starts from: the seed, else the resume point, else the first playable one.</summary>
    public static EpisodeRef InitialPick(IReadOnlyList<SeasonPlayable> seasons, EpisodeRef? seed, EpisodeRef? resume, EpisodeRef? lastAired)
    {
        // With no seasons at all, S1E1 is returned as the default pick.
        if (seasons.Count == 0)
            return new EpisodeRef(1, 1);

        if (seed is { } seeded)
        {
            var season = Find(seasons, seeded.Season);
            // The seed season is listed. Keep the seeded episode when it is playable; otherwise
            // land on the newest aired episode of that season, or on the first playable one.
            if (season is { } from_episode_page)
                return new EpisodeRef(from_episode_page.Season, from_episode_page.Playable.Contains(seeded.Episode) ? seeded.Episode : Landing(from_episode_page, lastAired));

            // The seeded season is not listed: land on the newest aired episode when its season is.
            if (lastAired is { } behind_the_calendar && Find(seasons, behind_the_calendar.Season) is { } from_the_calendar)
                return new EpisodeRef(from_the_calendar.Season, Landing(from_the_calendar, lastAired));

            return Start(FirstSeason(seasons));
        }

        if (resume is { } resumed && Find(seasons, resumed.Season) is { } wanted)
        {
            if (wanted.Playable.Contains(resumed.Episode))
                return resumed;

            // This relies on Playable being in ascending order: it returns the first playable
            // episode after the resume point. When none follows, the season's first playable
            // episode is used.
            foreach (var playable in wanted.Playable)
            {
                if (playable > resumed.Episode)
                    return new EpisodeRef(wanted.Season, playable);
            }

            return Start(wanted);
        }

        return Start(FirstSeason(seasons));
    }

    /// <summary>The episode a picker lands on in this season: its first playable one.</summary>
    public static int SeasonLanding(SeasonPlayable season) => Start(season).Episode;

    /// <summary>The first playable season, preferring real seasons over season 0.</summary>
    public static SeasonPlayable FirstSeason(IReadOnlyList<SeasonPlayable> seasons)
    {
        var ordered = seasons.OrderBy(x => x.Season).ToList();

        // A season without playable episodes must not win the order.
        foreach (var season in ordered)
        {
            if (season.Season > 0 && season.Playable.Count > 0)
                return season;
        }

        foreach (var season in ordered)
        {
            if (season.Playable.Count > 0)
                return season;
        }

        // Every season lacks playable episodes, so the lowest season number wins. An empty list
        // throws here, but InitialPick returns before reaching this.
        return ordered[0];
    }

    private static SeasonPlayable? Find(IReadOnlyList<SeasonPlayable> seasons, int season)
    {
        foreach (var candidate in seasons)
        {
            if (candidate.Season == season)
                return candidate;
        }

        return null;
    }

    /// <summary>
    /// A season with no playable episodes still opens on episode 1.
    /// </summary>
    private static EpisodeRef Start(SeasonPlayable season) => new(season.Season, season.Playable.Count > 0 ? season.Playable[0] : 1);

    /// <summary>The newest aired episode when it is of this season, so the picker opens where the show left off; otherwise the first playable one.</summary>
    private static int Landing(SeasonPlayable season, EpisodeRef? lastAired)
    {
        if (lastAired is { } aired && aired.Season == season.Season && season.Playable.Contains(aired.Episode))
            return aired.Episode;

        return Start(season).Episode;
    }

    /// <summary>
    /// What the episode box opens on: the selection, else the playing episode, else the first row.
    /// </summary>
    public static int? OpenOn(IReadOnlyList<int> numbers, int? selected, int? resume)
    {
        if (selected is { } wanted && numbers.Contains(wanted))
            return wanted;

        if (resume is { } playing && numbers.Contains(playing))
            return playing;

        return numbers.Count > 0 ? numbers[0] : null;
    }

    /// <summary>Whole minutes left, rounded up and at least one; null without a known duration.</summary>
    public static int? RemainingMinutes(long positionMs, long durationMs)
    {
        if (durationMs <= 0)
            return null;

        var left = Math.Max(0L, durationMs - positionMs);
        // Adding 59999 before the integer division rounds up. For example, 61000 ms left gives 2
        // minutes. A position at or past the end still shows 1 minute.
        return (int)Math.Max(1L, (left + 59999L) / 60000L);
    }

    /// <summary>The number padded to at least two digits.</summary>
    public static string PlaceholderNumber(int number) => number.ToString(System.Globalization.CultureInfo.InvariantCulture).PadLeft(2, '0');

    /// <summary>Number-jump accumulation: the last four typed digits, and the listed number they form, if any.</summary>
    public static (string Typed, int? Target) Jump(string typedSoFar, char digit, IReadOnlyList<int> numbers)
    {
        var typed = typedSoFar + digit;
        // Only the last four digits are kept, so typing 1,2,3,4,5 leaves "2345". Leading zeros
        // parse away, so "007" targets 7.
        if (typed.Length > 4)
            typed = typed[^4..];

        // The input is at most four ASCII digits, so the parse cannot overflow. This holds as long
        // as typedSoFar and digit contain digits only.
        var number = int.Parse(typed, System.Globalization.CultureInfo.InvariantCulture);
        return (typed, numbers.Contains(number) ? number : null);
    }
}
