using System.Collections.Generic;
using Renteno.Playback;

namespace Renteno.Network;

public sealed record SourceWalk(List<SourceOption> Sources, SourceStream Stream, int Index);

/// <summary>One switchable audio track; <see cref="Qualities"/> are its video renditions (<see cref="Renditions"/> is the always-present list).</summary>
public sealed record AudioVariant(string Id, string Label, string Url, IReadOnlyList<AnimeRendition>? Qualities = null)
{
    /// <summary>
    /// Callers get an empty list instead of null when no qualities were given.
    /// </summary>
    public IReadOnlyList<AnimeRendition> Renditions => Qualities ?? System.Array.Empty<AnimeRendition>();
}

/// <summary>
/// One address to play and the headers to send with it.
/// </summary>
public sealed class SourceStream
{
    public string Url { get; set; } = "";

    /// <summary>
    /// Every address of the stream, the one to try first leading.
    /// </summary>
    public string[] Urls { get; set; } = [];

    public Dictionary<string, string> Headers { get; set; } = new();
}

/// <summary>
/// One source a walk can fall back to.
/// </summary>
public sealed class SourceOption
{
}
