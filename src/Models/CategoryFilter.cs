using System.Text.Json;

namespace Renteno.Models;

/// <summary>
/// The sort and filters of a category. Two filters are equal when their
/// <see cref="Query"/> strings are equal.
/// </summary>
public sealed class CategoryFilter : IEquatable<CategoryFilter>
{
    public CategorySort Sort { get; }

    public IReadOnlyList<int> WithGenres { get; }

    public bool MinVotes { get; }

    public CategoryFilter(
        CategorySort sort = CategorySort.Default,
        IReadOnlyList<int>? withGenres = null,
        bool minVotes = false)
    {
        Sort = sort;
        // Copied into a new array so later changes to the caller's list cannot alter Query or the
        // hash.
        WithGenres = withGenres?.ToArray() ?? [];
        MinVotes = minVotes;
    }

    /// <summary>The number next to "Filters" on the button.</summary>
    public int FilterCount => WithGenres.Count + (MinVotes ? 1 : 0);

    public bool HasFilter => FilterCount > 0;

    /// <summary>
    /// Adding appends at the end, so genre order follows toggle order; the same genres toggled in a
    /// different order give a different Query and compare unequal.
    /// </summary>
    public CategoryFilter Toggling(int genreId) => new(
        Sort,
        WithGenres.Contains(genreId) ? [.. WithGenres.Where(g => g != genreId)] : [.. WithGenres, genreId],
        MinVotes);

    public CategoryFilter WithSort(CategorySort sort) => new(sort, WithGenres, MinVotes);

    public CategoryFilter WithMinVotes(bool on) => new(Sort, WithGenres, on);

    /// <summary>
    /// Keeps the sort and clears only the genres and the vote floor.
    /// </summary>
    public CategoryFilter WithoutFilters() => new(Sort, null, false);

    /// <summary>
    /// The same filters without the sort: the genres and the vote floor change
    /// the result set, the sort only its order.
    /// </summary>
    public CategoryFilter FacetKey => new(CategorySort.Default, WithGenres, MinVotes);

    /// <summary>
    /// Appended to a Discover path: "&amp;sort=...", "&amp;with=...",
    /// "&amp;minVotes=..." or "".
    /// </summary>
    public string Query
    {
        get
        {
            string s = "";
            // Default contributes nothing, so None.Query is "" and None equals any filter that has
            // no sort, genres or vote floor.
            var sort = CategorySortWire.Wire(Sort);
            if (sort != null) s += "&sort=" + sort;
            if (WithGenres.Count > 0) s += "&with=" + string.Join(",", WithGenres);
            if (MinVotes) s += "&minVotes=" + MinVotesValue;
            return s;
        }
    }

    /// <summary>
    /// Equality rests wholly on Query, so any new field that is not written into Query would be
    /// ignored by Equals and GetHashCode.
    /// </summary>
    public bool Equals(CategoryFilter? other) => other != null && Query == other.Query;

    public override bool Equals(object? obj) => Equals(obj as CategoryFilter);

    /// <summary>
    /// Ordinal hashing matches the ordinal string == used in Equals.
    /// </summary>
    public override int GetHashCode() =>
        StringComparer.Ordinal.GetHashCode(Query);

    /// <summary>The vote count a grid item must have.</summary>
    public const int MinVotesValue = 1000;

    public static readonly CategoryFilter None = new();
}

/// <summary>
/// One genre the catalogue contains, with its title count.
/// </summary>
public sealed record FacetGenre(int TmdbId, string Name, int Count);

public sealed record CategoryFacets(int Total, IReadOnlyList<FacetGenre> Genres)
{
    /// <summary>
    /// Null when the body is not what it must be.
    /// </summary>
    public static CategoryFacets? Parse(string json)
    {
        // Only malformed JSON is caught; a well-formed body of the wrong shape returns null
        // through the checks below.
        try
        {
            using var doc = JsonDocument.Parse(json);
            var root = doc.RootElement;
            if (root.ValueKind != JsonValueKind.Object ||
                !root.TryGetProperty("genres", out var arr) ||
                arr.ValueKind != JsonValueKind.Array) return null;
            var list = new List<FacetGenre>();
            foreach (var g in arr.EnumerateArray())
            {
                // A genre entry without an integer tmdbId is skipped; every other field falls back
                // to a default.
                if (g.ValueKind != JsonValueKind.Object ||
                    !g.TryGetProperty("tmdbId", out var id) || id.ValueKind != JsonValueKind.Number ||
                    !id.TryGetInt32(out int tmdbId)) continue;
                string name = g.TryGetProperty("name", out var n) && n.ValueKind == JsonValueKind.String
                    ? n.GetString() ?? "" : "";
                int count = g.TryGetProperty("count", out var c) && c.ValueKind == JsonValueKind.Number &&
                    c.TryGetInt32(out int i) ? i : 0;
                list.Add(new FacetGenre(tmdbId, name, count));
            }
            // A missing or non-integer total reads as 0 rather than failing the parse.
            int total = root.TryGetProperty("total", out var t) && t.ValueKind == JsonValueKind.Number &&
                t.TryGetInt32(out int v) ? v : 0;
            return new CategoryFacets(total, list);
        }
        catch (JsonException) { return null; }
    }
}
