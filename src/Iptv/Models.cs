using System.Collections.Concurrent;

namespace Renteno.Iptv;

/// <summary>
/// One entry in any IPTV section. The two non-obvious fields:
/// <para><see cref="Ext"/> for live is the container the stream lives in. It is resolved at the
/// channel when the provider ships the field and <see cref="IptvCatalogue.LiveExt"/> otherwise.</para>
/// <para><see cref="Url"/> is an exact play address, bypassing URL building entirely.</para>
/// </summary>
public sealed record IptvItem(
    IptvKind Kind,
    string Id,
    string Name,
    string Icon,
    string CategoryId,
    string? Ext = null,
    string? Url = null,
    string? Rating = null,
    string? Year = null,
    string? Genre = null)
{
    /// <summary>
    /// Keeps the optional metadata fields out of logs and debugger views.
    /// </summary>
    public override string ToString() => $"IptvItem({Kind}, {Id}, {Name})";
}

/// <summary>One browsable list. Items are grouped by category once, lazily.</summary>
public sealed class IptvSection
{
    /// <summary>Reserved category id of the synthesized favourites category. The <c>★</c> prefix
    /// keeps it out of the space real provider ids live in.</summary>
    public const string FavoritesId = "★fav";

    /// <summary>Reserved category id of the synthesized all-items category.</summary>
    public const string AllId = "★all";

    private Dictionary<string, List<IptvItem>>? _byCategory;
    private List<IptvCategory>? _shown;

    public IReadOnlyList<IptvCategory> Categories { get; }

    public IReadOnlyList<IptvItem> Items { get; }

    public IptvSection(IReadOnlyList<IptvCategory> categories, IReadOnlyList<IptvItem> items)
    {
        Categories = categories;
        Items = items;
    }

    public IReadOnlyDictionary<string, List<IptvItem>> ByCategory
    {
        get
        {
            // Built on first read and cached. Items is fixed at construction, so the grouping
            // never goes stale; the lazy fill is not guarded against concurrent first reads.
            if (_byCategory is not null) return _byCategory;
            var grouped = new Dictionary<string, List<IptvItem>>(StringComparer.Ordinal);
            foreach (var item in Items)
            {
                // Ordinal keys, so category ids differing only in case form separate groups.
                if (!grouped.TryGetValue(item.CategoryId, out var list))
                    grouped[item.CategoryId] = list = [];
                list.Add(item);
            }
            return _byCategory = grouped;
        }
    }

    /// <summary>Items of one category, or none for an id the provider never named.</summary>
    public IReadOnlyList<IptvItem> ItemsOf(string? categoryId) =>
        categoryId is not null && ByCategory.TryGetValue(categoryId, out var list) ? list : [];

    /// <summary>
    /// Categories actually worth showing: the provider's, minus the empty ones, plus any category
    /// id an item references but the provider's list omitted.
    /// </summary>
    public IReadOnlyList<IptvCategory> ShownCategories
    {
        get
        {
            if (_shown is not null) return _shown;
            var shown = Categories
                .Where(c => ByCategory.TryGetValue(c.Id, out var group) && group.Count > 0)
                .ToList();
            var known = shown.Select(c => c.Id).ToHashSet(StringComparer.Ordinal);
            foreach (var item in Items)
            {
                // Known starts from the non-empty provider categories, so this adds only ids that
                // items reference but the provider omitted, each once, in first-seen item order.
                // An empty id is shown as "—".
                if (known.Add(item.CategoryId))
                    shown.Add(new IptvCategory(item.CategoryId, item.CategoryId.Length == 0 ? "—" : item.CategoryId));
            }
            return _shown = shown;
        }
    }

    /// <summary>
    /// The same section with its own favourites as the first category. Favourites are matched
    /// against the items by id.
    /// </summary>
    public IptvSection WithFavorites(IReadOnlyList<string> favoriteProviderIds, string name)
    {
        // With nothing saved the section is returned as is, not copied.
        if (favoriteProviderIds.Count == 0) return this;
        // Distinct: the same item reachable from two categories must not appear twice, or the
        // "which entry did I star" question has two answers.
        var byId = new Dictionary<string, IptvItem>(StringComparer.Ordinal);
        // TryAdd keeps the first item with a given id, so duplicates across categories resolve to
        // one entry.
        foreach (var item in Items) byId.TryAdd(item.Id, item);
        // Resolved in the same order the favourites were saved, dropping unresolved ones.
        var ordered = favoriteProviderIds
            .Select(id => byId.TryGetValue(id, out var item)
                ? item with { CategoryId = FavoritesId }
                : null)
            .OfType<IptvItem>()
            .ToList();
        // No saved id matched any item, so no empty favourites category is added.
        if (ordered.Count == 0) return this;
        // Favourites are copies restamped to FavoritesId and put ahead of the originals, which
        // keep their own categories. An item starred twice in the list appears twice here.
        return new IptvSection(
            [new IptvCategory(FavoritesId, name), .. Categories],
            [.. ordered, .. Items]);
    }

    /// <summary>
    /// The same section with a synthesized <see cref="AllId"/> category in front — every item
    /// once, in one scrollable list. Derived in memory, never persisted.
    /// </summary>
    public IptvSection WithAll(string name)
    {
        // Fewer than two shown categories means an all-items list would just repeat the one
        // category, so the section comes back unchanged.
        if (ShownCategories.Count < 2) return this; // nothing to group by
        var seen = new HashSet<string>(StringComparer.Ordinal);
        // Each distinct item once, restamped into the all-items category.
        var all = Items.Where(i => seen.Add(i.Id)).Select(i => i with { CategoryId = AllId }).ToList();
        return new IptvSection([new IptvCategory(AllId, name), .. Categories], [.. all, .. Items]);
    }

    /// <summary>A shared empty section.</summary>
    public static readonly IptvSection Empty = new([], []);
}

/// <summary>
/// The whole catalogue for one provider. <see cref="LiveExt"/> is the container fallback — live
/// items that carry their own <see cref="IptvItem.Ext"/> never read it.
/// </summary>
public sealed record IptvCatalogue(
    IptvSection Live,
    IptvSection Movies,
    IptvSection Series,
    string LiveExt = "ts")
{
    /// <summary>
    /// Every kind other than Live and Movie falls through to Series.
    /// </summary>
    public IptvSection Section(IptvKind kind) => kind switch
    {
        IptvKind.Live => Live,
        IptvKind.Movie => Movies,
        _ => Series,
    };

    /// <summary>
    /// Only item counts matter; a catalogue with categories but no items still counts as empty.
    /// </summary>
    public bool IsEmpty => Live.Items.Count == 0 && Movies.Items.Count == 0 && Series.Items.Count == 0;
}

/// <summary>One episode of a series.</summary>
public sealed record IptvEpisode(
    string Id,
    int Season,
    int Number,
    string Title,
    string Ext,
    string? Plot,
    string? Image,
    int? DurationSecs);

/// <summary>One provider category: its id, and the name it is shown under.</summary>
public sealed record IptvCategory(string Id, string Name);
