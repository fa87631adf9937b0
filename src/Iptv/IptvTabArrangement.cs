namespace Renteno.Iptv;

/// <summary>
///     One tab's arrangement of its watchable streams: an order, a hidden set, and
///     the locked set.
/// </summary>
public sealed class IptvTabArrangement
{
    public List<string> Order { get; init; } = new();
    public HashSet<string> Hidden { get; init; } = new(StringComparer.Ordinal);
    public HashSet<string> Locked { get; init; } = new(StringComparer.Ordinal);

    /// <summary>Per category: the order of its channels.</summary>
    public Dictionary<string, List<string>> Channels { get; init; } = new(StringComparer.Ordinal);

    /// <summary>Per category: the channels hidden in it.</summary>
    public Dictionary<string, HashSet<string>> HiddenChannels { get; init; } = new(StringComparer.Ordinal);

    /// <summary>No entries at all - the list reads as the server filed it.</summary>
    public bool IsEmpty => Order.Count == 0 && Hidden.Count == 0 && Locked.Count == 0
        && Channels.Count == 0 && HiddenChannels.Count == 0;

    /// <summary>Everything but the locks is at its default.</summary>
    public bool IsDefaultExceptLocks => Order.Count == 0 && Hidden.Count == 0 && Channels.Count == 0 && HiddenChannels.Count == 0;

    /// <summary>A fresh arrangement that keeps only the locks.</summary>
    public IptvTabArrangement ResetKeepingLocks() => new() { Locked = new HashSet<string>(Locked, StringComparer.Ordinal) };

    /// <summary>This category has neither a channel order nor hidden channels.</summary>
    public bool ChannelsAreDefault(string categoryId) => !Channels.ContainsKey(categoryId) && !HiddenChannels.ContainsKey(categoryId);

    /// <summary>A copy without this category's channel order and hidden channels.</summary>
    public IptvTabArrangement WithoutChannelOrder(string categoryId)
    {
        var copy = Copy();
        copy.Channels.Remove(categoryId);
        copy.HiddenChannels.Remove(categoryId);
        return copy;
    }

    /// <summary>Hidden within THIS category.</summary>
    public bool IsChannelHidden(string categoryId, string id)
        => HiddenChannels.TryGetValue(categoryId, out var hidden) && hidden.Contains(id);
    /// <summary>
    /// False on an empty list, so toggling no categories hides nothing new and removes nothing.
    /// </summary>
    public bool AllCategoriesHidden(IReadOnlyCollection<string> categoryIds)
        => categoryIds.Count > 0 && categoryIds.All(Hidden.Contains);

    /// <summary>
    /// False on an empty list or an unknown category, so the toggle then hides the given channels.
    /// </summary>
    public bool AllChannelsHidden(string categoryId, IReadOnlyCollection<string> ids)
        => ids.Count > 0 && HiddenChannels.TryGetValue(categoryId, out var hidden) && ids.All(hidden.Contains);

    /// <summary>
    /// Shows the categories again only when every one is hidden; a mix gets hidden, so a first
    /// toggle on a partly hidden group hides all of them.
    /// </summary>
    public IptvTabArrangement WithCategoriesToggled(IReadOnlyCollection<string> categoryIds)
    {
        var copy = Copy();
        if (AllCategoriesHidden(categoryIds))
        {
            copy.Hidden.ExceptWith(categoryIds);
        }
        else
        {
            copy.Hidden.UnionWith(categoryIds);
        }
        return copy;
    }

    public IptvTabArrangement WithChannelsToggled(string categoryId, IReadOnlyCollection<string> ids)
        => WithChannelsHidden(categoryId, ids, !AllChannelsHidden(categoryId, ids));

    public IptvTabArrangement WithChannelsHidden(string categoryId, IEnumerable<string> ids, bool hidden)
    {
        var copy = Copy();
        // A set taken from the copy is already its own, so changing it in place leaves the
        // original untouched.
        if (!copy.HiddenChannels.TryGetValue(categoryId, out var set))
        {
            set = new HashSet<string>(StringComparer.Ordinal);
        }
        if (hidden)
        {
            set.UnionWith(ids);
        }
        else
        {
            set.ExceptWith(ids);
        }
        // An emptied set is dropped, not kept, so IsEmpty and ChannelsAreDefault read true again
        // once the last channel is shown.
        if (set.Count == 0)
        {
            copy.HiddenChannels.Remove(categoryId);
        }
        else
        {
            copy.HiddenChannels[categoryId] = set;
        }
        return copy;
    }

    /// <summary>
    /// Deep copy: every list and set is new, so edits to a copy never reach an arrangement a memo
    /// slot still holds by reference.
    /// </summary>
    public IptvTabArrangement Copy() => new()
    {
        Order = Order.ToList(),
        Hidden = new HashSet<string>(Hidden, StringComparer.Ordinal),
        Locked = new HashSet<string>(Locked, StringComparer.Ordinal),
        Channels = Channels.ToDictionary(p => p.Key, p => p.Value.ToList(), StringComparer.Ordinal),
        HiddenChannels = HiddenChannels.ToDictionary(p => p.Key, p => new HashSet<string>(p.Value, StringComparer.Ordinal), StringComparer.Ordinal)
    };
}
