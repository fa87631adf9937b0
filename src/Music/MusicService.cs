/*
 * Describes a reel's renditions and playable stream, plus a queue that walks a fixed reel list and
 * moves only when MusicRules.NextIndex gives a next position.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Web;

namespace Renteno.Music;

/// <summary>One rendition of a reel.</summary>
public sealed record MusicFile(int Height, string Url);

/// <summary>A playable reel: a stream and its known qualities.</summary>
public sealed record MusicPlay(string Url, IReadOnlyList<MusicFile> Qualities);

public sealed class MusicQueue
{
    public MusicQueue(IReadOnlyList<MusicItem> items, int index)
    {
        Items = items;
        // Clamping keeps Index inside the list: index 7 with 3 items becomes 2, and an empty list
        // gives 0.
        Index = Math.Clamp(index, 0, Math.Max(0, items.Count - 1));
    }

    public IReadOnlyList<MusicItem> Items { get; }

    public int Index { get; private set; }

    public MusicItem Current => Items[Index];

    public bool Advance()
    {
        // When no next index comes back, Index stays put and false is returned.
        if (MusicRules.NextIndex(Items.Count, Index) is not { } next)
        {
            return false;
        }

        Index = next;
        return true;
    }
}
