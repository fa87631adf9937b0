using System.Text;
using System.Text.RegularExpressions;

namespace Renteno.Iptv;

/// <summary>
/// Search over the whole cached catalogue. Everything offline, no request.
///
/// The real work is folding: accents stripped, Turkish dotted and dotless I equal.
/// </summary>
public static class IptvSearch
{
    /// <summary>Most results returned by default.</summary>
    public const int MaxResults = 60;

    public static List<IptvItem> Match(IptvCatalogue catalogue, string query, int limit = MaxResults)
    {
        var q    = Fold(query);
        var words = q.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return [];

        // Every query word must appear somewhere in the folded name, in any order: "king lion"
        // finds "The Lion King".
        var haystack = catalogue.Movies.Items.Concat(catalogue.Series.Items)
            .Select(item => (item, name: Fold(item.Name)))
            .Where(h => words.All(w => h.name.Contains(w, StringComparison.Ordinal)))
            .ToList();

        // Names starting with the whole folded query rank ahead of names that only contain its
        // words.
        var starts = haystack.Where(h => h.name.StartsWith(q, StringComparison.Ordinal));
        var rest   = haystack.Where(h => !h.name.StartsWith(q, StringComparison.Ordinal));
        // Movies and series are deduplicated apart, so a film and a series of the same folded name
        // both stay.
        var seen   = new HashSet<(IptvKind, string)>();

        // Dedup runs before Take, so duplicates never use up the limit; the first copy seen is
        // kept.
        return starts.Concat(rest)
            .Where(h => seen.Add((h.item.Kind, h.name)))
            .Select(h => h.item)
            .Take(limit)
            .ToList();
    }

    /// <summary>Lowercased, accents and dotted/dotless I folded, punctuation reduced to spaces.</summary>
    public static string Fold(string s)
    {
        // Turkish binds its case to the dot: 'i' is dotted, 'I' is dotless, and the two
        // aren't case pairs of each other. Neither the culture nor the invariant casing
        // know that, and the invariant one turns 'I' back into 'i' as it lowercases
        // everything. So the dotted pair are folded into a letter nothing else uses,
        // ordinal, first; what's left is plain Latin where case is unambiguous.
        var cased = s.Replace('İ', 'i').Replace('I', 'ı').ToLowerInvariant().Replace('ı', 'i');

        // FormD splits an accented letter into base plus combining mark, so "é" becomes "e" once
        // the marks go.
        var decomposed = cased.Normalize(NormalizationForm.FormD);
        var unmarked   = Marks.Replace(decomposed, "");
        // Punctuation runs become one space and ends are trimmed, so the Split in Match sees clean
        // words.
        return NonWord.Replace(unmarked, " ").Trim();
    }

    private static readonly Regex Marks = new(@"\p{M}+", RegexOptions.CultureInvariant);

    private static readonly Regex NonWord = new(@"[^\p{L}\p{N}]+", RegexOptions.CultureInvariant);
}
