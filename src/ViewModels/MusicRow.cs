namespace Renteno.ViewModels;

using System.Collections.Generic;
using System.Linq;
using Renteno.Models;
using Renteno.Music;

/// <summary>
/// <para>
/// One titled row of music items and the cards it shows for them.
/// </para>
/// </summary>
public sealed class MusicRowVM
{
    public MusicRowVM(string title, IReadOnlyList<MusicItem> items, bool showChannel)
    {
        Title = title;
        Items = items;
        // Each card keeps its row and its position in it, so a card's index matches its item's
        // index in Items.
        Cards = items.Select((item, i) => new MusicCardVM(item, this, i, showChannel)).ToList();
    }

    public string Title { get; }

    public IReadOnlyList<MusicItem> Items { get; }

    public IReadOnlyList<MusicCardVM> Cards { get; }
}

/// <summary>
/// <para>
/// One track card of a row: the picture, the title and the channel, whose line is hidden once
/// the item has no channel to name.
/// </para>
/// </summary>
public sealed class MusicCardVM(MusicItem item, MusicRowVM row, int index, bool showChannel)
{
    public MusicItem Item { get; } = item;

    public MusicRowVM Row { get; } = row;

    public int Index { get; } = index;

    public string Title => Item.Title;

    public string Poster => Item.Poster;

    public string Channel => Item.Channel.Name;

    public string Duration => MusicRules.FormatDuration(Item.DurationSec);

    public bool ShowFourK => Item.FourK;

    /// <summary>
    /// Computed once at construction: the channel line shows only when the row asks for it and the
    /// name is non-empty.
    /// </summary>
    public System.Windows.Visibility ChannelVisibility { get; } = showChannel && item.Channel.Name.Length > 0
        ? System.Windows.Visibility.Visible
        : System.Windows.Visibility.Collapsed;
}
