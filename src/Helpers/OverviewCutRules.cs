using System;

namespace Renteno.Helpers;

/// <summary>
/// The overview's fold, as plain logic. A cut that landed mid-word reads wrong, so the cut
/// snaps back to the last whitespace boundary. Separate from the control because the wrap
/// width only exists once a rendered card does.
/// </summary>
public static class OverviewCutRules
{
    /// <summary>
    /// Includes a trailing space so following text does not butt against the mark.
    /// </summary>
    public const string Ellipsis = "… ";

    // Punctuation a cut should not be left hanging on, a plot that folded after a comma
    // reads as truncated rather than summarised. Spaces are handled by the trim.
    private static readonly char[] TrailingMarks = { ',', ';', ':', '.', '-', '–', '—', '·' };

    /// <summary>
    /// The longest prefix of <paramref name="text"/> that <paramref name="fits"/> accepts,
    /// snapped back to a word boundary and trimmed, or empty when even the empty string does
    /// not fit. Monotonic predicates only, which wrapping lines are to good approximation.
    /// </summary>
    public static string Cut(string text, Func<string, bool> fits)
    {
        // Empty input, or a predicate rejecting even the empty string, yields an empty cut without
        // calling the search.
        if (string.IsNullOrEmpty(text) || !fits(string.Empty)) return string.Empty;

        int lo = 0, hi = text.Length;
        while (lo < hi)
        {
            // Rounds up so lo always advances; rounding down would loop forever when hi = lo + 1.
            var mid = lo + (hi - lo + 1) / 2;
            if (fits(Clean(text, mid))) lo = mid; else hi = mid - 1;
        }
        // The search finds a fit only on cleaned prefixes; snapping only shortens it, which keeps
        // the fit for a monotonic predicate.
        return Clean(text, SnapToWord(text, lo));
    }

    /// <summary>
    /// A cut next to whitespace stands. Mid-word, it pulls back to the last earlier space;
    /// with no earlier space, as in a run without whitespace, the greedy cut stands.
    /// </summary>
    internal static int SnapToWord(string text, int n)
    {
        if (n <= 0 || n >= text.Length) return n;
        if (char.IsWhiteSpace(text[n]) || char.IsWhiteSpace(text[n - 1])) return n;
        // Stops above 0, so a single leading space is never chosen and an unbroken word keeps the
        // greedy cut.
        for (var k = n - 1; k > 0; k--)
            if (char.IsWhiteSpace(text[k])) return k;
        return n;
    }

    /// <summary>
    /// The first <paramref name="n"/> characters with trailing whitespace and punctuation
    /// cleared. A cut never lengthens, so the measure stays conservative.
    /// </summary>
    internal static string Clean(string text, int n)
    {
        // The cut may land inside a surrogate pair, and a torn emoji would paint a question
        // mark in its place.
        if (n > 0 && n < text.Length && char.IsHighSurrogate(text[n - 1])) n--;
        // Trimmed three times so "word, " and "word ,." both end at "word".
        return text[..n].TrimEnd().TrimEnd(TrailingMarks).TrimEnd();
    }
}
