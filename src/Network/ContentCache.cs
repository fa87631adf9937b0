using System.Collections.Concurrent;
using Renteno.Models;

namespace Renteno.Network;

/// <summary>
/// The titles this session has already been handed, by id, so a caller that only holds an id
/// can learn what it names (a film or a series) without asking the server. Memory only.
/// </summary>
public static class ContentCache
{
    static readonly ConcurrentDictionary<string, ContentItem> Items = new();

    /// <summary>Keeps the titles, a later copy replacing an earlier one.</summary>
    public static void Remember(IEnumerable<ContentItem> items)
    {
        foreach (var item in items) Items[item.ImdbId] = item;
    }

    /// <summary>The cached titles among <paramref name="ids"/>; ids never seen are left out, nothing is fetched.</summary>
    public static IEnumerable<ContentItem> Peek(IEnumerable<string> ids) =>
        ids.Select(id => Items.TryGetValue(id, out var item) ? item : null).OfType<ContentItem>().ToList();
}
