using System.IO;
using System.Text;
using System.Text.Json;

namespace Renteno.Iptv;

/// <summary>
/// The user's ordering of each shelf, kept per tab. Only the arrangement is written, never the lists themselves.
/// Omitted ids keep their provider order; ids no longer present are skipped on apply, not deleted.
/// </summary>
public sealed class IptvArrangementSet
{
    private readonly Dictionary<IptvKind, IptvTabArrangement> _tabs = new();

    public IptvTabArrangement this[IptvKind kind]
    {
        // Reading a kind that has no entry stores a fresh empty tab, so the getter also writes.
        // IsEmpty and ToJson still treat such a tab as absent.
        get => _tabs.TryGetValue(kind, out var a) ? a : _tabs[kind] = new IptvTabArrangement();
        set => _tabs[kind] = value;
    }

    public bool IsEmpty => _tabs.Values.All(t => t.IsEmpty);
    public bool AnyLocked => _tabs.Values.Any(t => t.Locked.Count > 0);

    public IptvArrangementSet WithoutLocks()
    {
        var set = new IptvArrangementSet();
        foreach (var (kind, tab) in _tabs)
        {
            // The tab is copied before its locks are cleared, so this set's own tabs keep their
            // locks.
            var copy = tab.Copy();
            copy.Locked.Clear();
            set[kind] = copy;
        }
        return set;
    }

    public string ToJson()
    {
        using var ms = new MemoryStream();
        using var w = new Utf8JsonWriter(ms);
        w.WriteStartObject();
        // The kinds are written in a fixed order, and hidden, locked and channel keys are sorted
        // ordinally, so the same arrangement always gives the same JSON text. Order and channel
        // lists keep their sequence because their position is the data.
        foreach (var kind in new[] { IptvKind.Live, IptvKind.Movie, IptvKind.Series })
        {
            // Empty tabs are left out, so an arrangement with nothing saved writes "{}".
            if (!_tabs.TryGetValue(kind, out var tab) || tab.IsEmpty) continue;
            w.WriteStartObject(IptvIds.Slug(kind));
            WriteList(w, "order", tab.Order);
            WriteList(w, "hidden", tab.Hidden.Order(StringComparer.Ordinal));
            WriteList(w, "locked", tab.Locked.Order(StringComparer.Ordinal));
            var channels = tab.Channels.Where(p => p.Value.Count > 0).OrderBy(p => p.Key, StringComparer.Ordinal).ToList();
            if (channels.Count > 0)
            {
                w.WriteStartObject("channels");
                foreach (var (cat, ids) in channels) WriteList(w, cat, ids);
                w.WriteEndObject();
            }
            var hidden = tab.HiddenChannels.Where(p => p.Value.Count > 0).OrderBy(p => p.Key, StringComparer.Ordinal).ToList();
            if (hidden.Count > 0)
            {
                w.WriteStartObject("hiddenChannels");
                foreach (var (cat, ids) in hidden) WriteList(w, cat, ids.Order(StringComparer.Ordinal));
                w.WriteEndObject();
            }
            w.WriteEndObject();
        }
        w.WriteEndObject();
        w.Flush();
        return Encoding.UTF8.GetString(ms.ToArray());
    }

    private static void WriteList(Utf8JsonWriter w, string name, IEnumerable<string> values)
    {
        var list = values.ToList();
        // An empty list writes no property, so readers treat a missing key the same as an empty
        // array.
        if (list.Count == 0) return;
        w.WriteStartArray(name);
        foreach (var v in list) w.WriteStringValue(v);
        w.WriteEndArray();
    }

    /// <summary>Read the saved document; a missing or garbled one reads as an empty set.</summary>
    public static IptvArrangementSet FromJson(string raw)
    {
        var set = new IptvArrangementSet();
        // Null, empty or whitespace input gives an empty set without parsing.
        if (string.IsNullOrWhiteSpace(raw)) return set;
        try
        {
            using var doc = JsonDocument.Parse(raw);
            if (doc.RootElement.ValueKind != JsonValueKind.Object) return set;
            foreach (var kind in new[] { IptvKind.Live, IptvKind.Movie, IptvKind.Series })
            {
                // An unknown slug or a non-object value for a kind is skipped, and the other kinds
                // still load.
                if (!doc.RootElement.TryGetProperty(IptvIds.Slug(kind), out var o) || o.ValueKind != JsonValueKind.Object) continue;
                var tab = new IptvTabArrangement
                {
                    Order = Distinct(Strings(o, "order")),
                    Hidden = new HashSet<string>(Strings(o, "hidden"), StringComparer.Ordinal),
                    Locked = new HashSet<string>(Strings(o, "locked"), StringComparer.Ordinal),
                };
                if (o.TryGetProperty("channels", out var ch) && ch.ValueKind == JsonValueKind.Object)
                    foreach (var p in ch.EnumerateObject())
                    {
                        var ids = Distinct(Strings(ch, p.Name));
                        // Empty lists are not stored, so the loaded tab matches what ToJson would
                        // write.
                        if (ids.Count > 0) tab.Channels[p.Name] = ids;
                    }
                if (o.TryGetProperty("hiddenChannels", out var hc) && hc.ValueKind == JsonValueKind.Object)
                    foreach (var p in hc.EnumerateObject())
                    {
                        var ids = new HashSet<string>(Strings(hc, p.Name), StringComparer.Ordinal);
                        if (ids.Count > 0) tab.HiddenChannels[p.Name] = ids;
                    }
                set[kind] = tab;
            }
        }
        catch (JsonException) { return new IptvArrangementSet(); }
        return set;
    }

    private static IEnumerable<string> Strings(JsonElement o, string name) =>
        o.TryGetProperty(name, out var a) && a.ValueKind == JsonValueKind.Array
            ? a.EnumerateArray().Where(e => e.ValueKind == JsonValueKind.String).Select(e => e.GetString()!)
            : Enumerable.Empty<string>();

    private static List<string> Distinct(IEnumerable<string> values)
    {
        var seen = new HashSet<string>(StringComparer.Ordinal);
        // HashSet.Add returns false for a repeat, so only the first occurrence of each id is kept
        // and the order is preserved.
        return values.Where(seen.Add).ToList();
    }
}

/// <summary>
/// Applies an <see cref="IptvArrangementSet"/> to a fetched catalogue: reordering is a permutation
/// of what arrived, hiding a filter, locking a filter until locks are opened.
/// - Refresh re-applies over the fresh list; omitted ids keep their provider order and ids that
///   no longer exist cost nothing.
/// </summary>
public static class IptvArrangement
{
    /// <summary>
    /// Fold a refreshed list into a saved plan: kept ids in their saved order, new ones after - in
    /// the current order, since that is where the provider put them.
    /// </summary>
    public static List<string> Merge(IReadOnlyList<string> saved, IReadOnlyList<string> current)
    {
        var present = new HashSet<string>(current, StringComparer.Ordinal);
        var seen = new HashSet<string>(StringComparer.Ordinal);
        // Saved ids that left the provider's list are dropped here, and repeats in the saved order
        // count once. Saved [b, x, a] over current [a, b, c] keeps [b, a] and then appends c.
        var kept = saved.Where(id => present.Contains(id) && seen.Add(id)).ToList();
        // seen already holds the kept ids, so only new ids pass this filter, in provider order,
        // each once.
        kept.AddRange(current.Where(seen.Add));
        return kept;
    }

    /// <summary>
    /// One step along an order: `delta` is -1 for the up arrow, +1 for the down one. Moving an id
    /// that is not in the order, or past either end, leaves the order as it is.
    /// </summary>
    public static List<string> Moved(IReadOnlyList<string> order, string id, int delta)
    {
        var list = order.ToList();
        int from = list.IndexOf(id), to = from + delta;
        // from < 0 covers an id that is absent. A move past either end returns an unchanged copy,
        // never the caller's list.
        if (from < 0 || to < 0 || to >= list.Count) return list;
        list.RemoveAt(from);
        list.Insert(to, id);
        return list;
    }

    /// <summary>Keep an order's other members in place and put this one first - the "move to top" button.</summary>
    public static List<string> ToTop(IReadOnlyList<string> order, string id)
    {
        var list = order.ToList();
        // Remove drops only the first occurrence. An absent id returns an unchanged copy.
        if (!list.Remove(id)) return list;
        list.Insert(0, id);
        return list;
    }

    public static List<IptvCategory> OrderedCategories(IptvSection section, IptvTabArrangement tab)
    {
        var shown = section.ShownCategories;
        var byId = new Dictionary<string, IptvCategory>(StringComparer.Ordinal);
        foreach (var c in shown) byId.TryAdd(c.Id, c);
        // Every merged id comes from the current list, so the byId lookup cannot miss. Duplicate
        // category ids collapse to the first one shown.
        return Merge(tab.Order, shown.Select(c => c.Id).ToList()).Select(id => byId[id]).ToList();
    }

    public static List<IptvItem> OrderedItems(IptvSection section, IptvTabArrangement tab, string categoryId)
    {
        var items = section.ItemsOf(categoryId);
        // With no saved channel order for this category, the provider order is returned,
        // duplicates included.
        if (!tab.Channels.TryGetValue(categoryId, out var order) || order.Count == 0) return items.ToList();
        var byId = new Dictionary<string, IptvItem>(StringComparer.Ordinal);
        foreach (var i in items) byId.TryAdd(i.Id, i);
        // Merge returns each distinct current id once, so every id resolves in byId; the saved
        // order only ranks ids, it never adds one.
        var ordered = Merge(order, items.Select(i => i.Id).ToList()).Select(id => byId[id]).ToList();
        // The merged list can only be shorter when items share an id.
        if (ordered.Count < items.Count)
        {
            // Items sharing an id appear once in the merged order; the remaining copies follow it.
            var used = new HashSet<IptvItem>(ordered, ReferenceEqualityComparer.Instance);
            ordered.AddRange(items.Where(i => !used.Contains(i)));
        }
        return ordered;
    }

    /// <summary>
    /// What one tab presents. Blocked categories leave with their items; a category whose every
    /// shown item is hidden leaves too, but one that was empty on its own stays.
    /// </summary>
    public static IptvSection Arrange(IptvSection section, IptvTabArrangement tab, Func<string, bool> blocked)
    {
        // An empty arrangement hands back the same section instance, so callers may see the
        // provider's lists unchanged.
        if (tab.IsEmpty) return section;
        var categories = new List<IptvCategory>();
        var items = new List<IptvItem>(section.Items.Count);
        foreach (var cat in OrderedCategories(section, tab))
        {
            if (blocked(cat.Id)) continue;
            var shown = OrderedItems(section, tab, cat.Id).Where(i => !tab.IsChannelHidden(cat.Id, i.Id)).ToList();
            // A category drops out only when it has a hidden-channel entry and nothing is left. A
            // category that arrived with no items has no such entry and stays.
            if (shown.Count == 0 && tab.HiddenChannels.ContainsKey(cat.Id)) continue;
            categories.Add(cat);
            items.AddRange(shown);
        }
        return new IptvSection(categories, items);
    }

    public static IptvSection Arrange(IptvSection section, IptvTabArrangement tab, bool locksOpen) =>
        Arrange(section, tab, id => IsBlocked(tab, id, locksOpen));

    public static IptvCatalogue Arrange(IptvCatalogue catalogue, IptvArrangementSet set, bool locksOpen) =>
        set.IsEmpty ? catalogue : catalogue with
        {
            Live = Arrange(catalogue.Live, set[IptvKind.Live], locksOpen),
            Movies = Arrange(catalogue.Movies, set[IptvKind.Movie], locksOpen),
            Series = Arrange(catalogue.Series, set[IptvKind.Series], locksOpen)
        };

    /// <summary>A hidden category is always blocked; a locked one only while locks are closed.</summary>
    public static bool IsBlocked(IptvTabArrangement tab, string categoryId, bool locksOpen) =>
        tab.Hidden.Contains(categoryId) || (!locksOpen && tab.Locked.Contains(categoryId));

    /// <summary>
    /// Whether an item is out of reach in every category it belongs to (or in the fallback category
    /// when it has none). When `itemId` is given, a channel hidden in a category counts as well.
    /// </summary>
    public static bool HidesItem(IptvTabArrangement tab, IReadOnlyCollection<string> categories,
        string? fallbackCategory, bool locksOpen, string? itemId = null)
    {
        if (tab.IsEmpty) return false;
        bool gone(string c) => IsBlocked(tab, c, locksOpen) || (itemId != null && tab.IsChannelHidden(c, itemId));
        // An item is hidden only when every one of its categories is out of reach. One open
        // category keeps it visible, and the fallback is used only when the list is null or empty.
        if (categories != null && categories.Count > 0) return categories.All(gone);
        return fallbackCategory != null && gone(fallbackCategory);
    }

    /// <summary>The categories each item id belongs to.</summary>
    public static Dictionary<string, List<string>> CategoriesById(IptvSection section)
    {
        var map = new Dictionary<string, List<string>>(StringComparer.Ordinal);
        foreach (var item in section.Items)
        {
            if (!map.TryGetValue(item.Id, out var cats)) map[item.Id] = cats = [];
            // The Contains check keeps each category once per id, in first-seen order.
            if (!cats.Contains(item.CategoryId)) cats.Add(item.CategoryId);
        }
        return map;
    }
}
