using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Renteno.Models;
using Renteno.Network;
using Renteno.Storage;

namespace Renteno.Views;

/// <summary>
/// Plain rows the player's dropdowns borrow their shape from.
/// </summary>
public sealed record SourceCard(string Id, string Label, string Name, string Audio, bool Selected)
{
    /// <summary>
    /// "Name secondary" gets the title off the one string that carries it --
    /// the first word is the name, the rest is the audio.
    /// </summary>
    public static SourceCard Of(string id, string label, bool selected)
    {
        // Splits at the first space only: "Alpha Dual 5.1" gives name "Alpha" and audio "Dual
        // 5.1"; no space leaves audio empty.
        var at = label.IndexOf(' ');
        return at < 0
            ? new(id, label, label, "", selected)
            : new(id, label, label[..at], label[(at + 1)..].Trim(), selected);
    }

    public override string ToString() => Label;
}

/// <summary>
/// One tile in the episode rail.
/// </summary>
public sealed record EpisodeTile(int Number, string Label, string ImageUrl, double Progress, bool Selected)
{
    public bool HasProgress => Progress > 0;

    /// <summary>
    /// How far in you were -- and only if you were in THIS episode, because the
    /// same number can be a different one from another season.
    /// </summary>
    public static double FractionOf(string id, int season, int episode)
    {
        var e = WatchStore.All.FirstOrDefault(w => w.ImdbId == id);
        // Only the first history entry for this id counts, and zero duration yields no progress
        // instead of dividing by zero.
        return e is { DurationMs: > 0 } && e.Season == season && e.Episode == episode
            ? Math.Clamp((double)e.PositionMs / e.DurationMs, 0, 1)
            : 0;
    }

    public override string ToString() => Label;
}

/// <summary>
/// A cast tile, with the letters and the fallback brush already picked.
/// </summary>
public sealed record CastCard(CastMember Member, string Initials, Brush Avatar)
{
    /// <summary>
    /// Zero or negative ids mean there is no person page to open.
    /// </summary>
    public bool Opens => Member.PersonId > 0;
}
