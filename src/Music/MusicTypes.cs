using System.Collections.Generic;

namespace Renteno.Music;

/// <summary>A music channel.</summary>
public sealed record MusicChannel(string Handle, string Name);

/// <summary>A reel.</summary>
public sealed record MusicItem(
    string Id,
    string Title,
    MusicChannel Channel,
    int DurationSec,
    string Poster,
    string Backdrop,
    bool FourK = false);

/// <summary>One channel and its reels.</summary>
public sealed record MusicRow(MusicChannel Channel, IReadOnlyList<MusicItem> Items);

/// <summary>The music screen: a global row plus one row per channel.</summary>
public sealed record MusicSections(IReadOnlyList<MusicItem> Latest, IReadOnlyList<MusicRow> Rows)
{
    /// <summary>
    /// Empty rows still count as empty, so a page of only empty channel rows is empty.
    /// </summary>
    public bool IsEmpty => Latest.Count == 0 && System.Linq.Enumerable.All(Rows, r => r.Items.Count == 0);
}
