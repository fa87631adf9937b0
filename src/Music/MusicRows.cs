using System;
using System.Collections.Generic;
using System.Linq;
using Renteno.Storage;

namespace Renteno.Music;

/// <summary>One slot on the music page: Latest, or a channel row the user can hide and reorder.</summary>
public sealed record MusicRowSlot(string Key, MusicChannel? Channel, IReadOnlyList<MusicItem> Items);

/// <summary>
/// The music page's row set. A row's key is "channel:&lt;handle&gt;"; Latest keeps the fixed key "latest".
/// </summary>
public static class MusicRowRules
{
    public const string Tab = "music";

    /// <summary>
    /// Commas become spaces, so a key never holds a comma; "a,b" and "a b" then share one key.
    /// </summary>
    public static string ChannelKey(string handle) => "channel:" + handle.Replace(',', ' ');

    /// <summary>
    /// Latest first, then every channel that has reels, in the sections' order. A channel
    /// occupies only its FIRST row: a channel listed twice would otherwise get two identically
    /// keyed slots, and the saved order and hidden set are both keyed, so they could not tell the
    /// copies apart.
    /// </summary>
    public static List<MusicRowSlot> DefaultSlots(MusicSections sections)
    {
        var slots = new List<MusicRowSlot>();
        if (sections.Latest.Count > 0)
        {
            slots.Add(new MusicRowSlot("latest", null, sections.Latest));
        }

        // Seeding with "latest" keeps a channel row from taking the Latest key, and later copies
        // of a channel are dropped.
        var used = new HashSet<string> { "latest" };
        foreach (var row in sections.Rows)
        {
            var key = ChannelKey(row.Channel.Handle);
            // Empty rows get no slot, and the Count check runs first so an empty row never claims
            // its key.
            if (row.Items.Count > 0 && used.Add(key))
            {
                slots.Add(new MusicRowSlot(key, row.Channel, row.Items));
            }
        }

        return slots;
    }

    /// <summary>
    /// Whether a loaded sections payload still has the page's channels, reels and picks.
    /// </summary>
    public static bool SamePage(MusicSections a, IReadOnlyList<MusicItem> picksA, MusicSections b, IReadOnlyList<MusicItem> picksB)
    {
        bool SameItems(IReadOnlyList<MusicItem> x, IReadOnlyList<MusicItem> y) =>
            x.Count == y.Count && x.Zip(y).All(p => p.First == p.Second);

        if (a is null)
        {
            return false;
        }

        if (!SameItems(a.Latest, b.Latest) || a.Rows.Count != b.Rows.Count)
        {
            return false;
        }

        for (var i = 0; i < a.Rows.Count; i++)
        {
            // Records compare by value, so a rebuilt channel with the same handle and name counts
            // as the same.
            if (a.Rows[i].Channel != b.Rows[i].Channel || !SameItems(a.Rows[i].Items, b.Rows[i].Items))
            {
                return false;
            }
        }

        // Picks are compared by Id only, in order; a null list counts as empty.
        return (picksA ?? Array.Empty<MusicItem>()).Select(p => p.Id)
            .SequenceEqual((picksB ?? Array.Empty<MusicItem>()).Select(p => p.Id));
    }

    /// <summary>
    /// The page in order: the default keys arranged by the saved order, without the ones the user has hidden.
    /// </summary>
    public static List<MusicRowSlot> Visible(
        MusicSections sections, IReadOnlyList<string> saved, IReadOnlySet<string> hidden)
    {
        var defaults = DefaultSlots(sections);
        // Keys are unique here because DefaultSlots dedups them, so ToDictionary does not throw.
        var byKey = defaults.ToDictionary(s => s.Key);

        // Every key Arrange returns is looked up in byKey, so it must come from the default keys.
        return BrowseRowRules.Arrange(defaults.Select(s => s.Key).ToList(), saved)
            .Where(k => !hidden.Contains(k))
            .Select(k => byKey[k])
            .ToList();
    }
}
