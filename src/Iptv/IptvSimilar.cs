namespace Renteno.Iptv;

/// <summary>
/// Items in the same section that share their genres, nearest first.
/// Worked out offline from the cached catalogue.
/// </summary>
public static class IptvSimilar
{
    public const int Limit = 20;

    public static List<IptvItem> Of(
        IptvSection section,
        IptvItem item,
        IEnumerable<string>? extraGenres = null,
        int limit = Limit)
    {
        // The item's own genres plus any extra ones given, so a title matching only
        // one of the two spellings still belongs here.
        var wanted = Genres(item.Genre);
        foreach (var g in extraGenres ?? [])
        {
            var n = Norm(g);
            if (n is { Length: > 0 }) wanted.Add(n);
        }

        // Only the item's own category, and never the item itself.
        var nearby = section.ItemsOf(item.CategoryId).Where(o => o.Id != item.Id).ToList();
        var sharing = nearby.Where(o => wanted.Overlaps(Genres(o.Genre))).ToList();

        // Genre matches come first, then the rest of the category as filler, so a small category
        // still fills the list.
        var picks = sharing.Concat(nearby.Where(o => !wanted.Overlaps(Genres(o.Genre)))).Take(limit).ToList();
        // With no genres known there is nothing to widen the search by, so the category list
        // stands.
        if (picks.Count >= limit || wanted.Count == 0) return picks;

        // Thin catalogue for this genre: top up from the whole section, keeping the
        // category's own titles ahead of strangers.
        var have    = picks.Select(p => p.Id).ToHashSet(StringComparer.Ordinal);
        // Keeps the item itself out of the top-up, even though it was never in picks.
        have.Add(item.Id);
        foreach (var o in section.Items)
        {
            // Same-category titles were all considered above; only other categories that share a
            // genre are added.
            if (o.CategoryId == item.CategoryId || !wanted.Overlaps(Genres(o.Genre))) continue;
            if (have.Add(o.Id))
            {
                picks.Add(o);
                if (picks.Count >= limit) break;
            }
        }
        return picks;
    }

    /// <summary>Split on commas, slashes, bars and semicolons, trimmed and lowercased.</summary>
    public static HashSet<string> Genres(string? raw)
    {
        var set = new HashSet<string>(StringComparer.Ordinal);
        if (raw == null) return set;
        // "Action/Comedy" and "action, comedy" give the same set { "action", "comedy" }.
        foreach (var part in raw.Split(',', '/', '|', ';'))
        {
            var g = Norm(part);
            if (g is { Length: > 0 }) set.Add(g);
        }
        return set;
    }

    private static string Norm(string s) => s.Trim().ToLowerInvariant();
}
