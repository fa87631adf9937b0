/*
 * Backs a hero carousel: each HeroEntry wraps one ContentItem, and its overview, genre and
 * backdrop are filled in after construction, raising change notifications so bound views update.
 * Chips is rebuilt on every read from the genre, year and rating, so a genre change must also
 * announce Chips. HeroVM holds a fixed list of entries and decides the chips row's visibility
 * once, in its constructor. It also holds a replaceable language picker whose visibility follows
 * it, and forwards rewind requests and the play and open actions set at initialisation.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using Renteno.Helpers;
using Renteno.Models;
using Renteno.Views;

namespace Renteno.ViewModels;

/// <summary>One slide of the hero carousel.</summary>
public sealed class HeroEntry : INotifyPropertyChanged
{
    private string? _genre;

    private string? _backdrop;

    private string _overview = "";

    public HeroEntry(ContentItem item) => Item = item;

    public ContentItem Item { get; }

    public string Title => Item.Title;

    public string Overview
    {
        get => _overview;
        set
        {
            // Unchanged values raise nothing, so repeated assignments don't make bindings refresh.
            if (_overview != value)
            {
                _overview = value;
                Raise();
            }
        }
    }

    public string? Genre
    {
        get => _genre;
        set
        {
            if (_genre != value)
            {
                _genre = value;
                Raise();
                // Chips is computed from Genre, so bindings must be told to read it again too.
                Raise(nameof(Chips));
            }
        }
    }

    public string? Backdrop
    {
        get => _backdrop;
        set
        {
            if (_backdrop != value)
            {
                _backdrop = value;
                Raise();
            }
        }
    }

    public AiredEpisode? LastAired { get; set; }

    public IReadOnlyList<HeroChip> Chips
    {
        get
        {
            // A new list on each read, in genre, year, rating order; with no genre, a year and a
            // rating, it holds two chips, the rating one gold.
            var chips = new List<HeroChip>();
            if (!string.IsNullOrEmpty(Genre))
                chips.Add(new HeroChip(Genre!, Gold: false));

            if (!string.IsNullOrEmpty(Item.Year))
                chips.Add(new HeroChip(Item.Year!, Gold: false));

            if (Item.HasRating)
                chips.Add(new HeroChip($"★ {Item.ImdbRating}", Gold: true));

            return chips;
        }
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    private void Raise([CallerMemberName] string? name = null) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
}

public sealed record HeroChip(string Label, bool Gold, bool Brand = false);

/// <summary>
/// The lead of a page: its hero entries shown as a wide slider, with an optional row for the language picker.
/// </summary>
public sealed class HeroVM : IGridBackdropLead, IGridLead, IGridHeader, INotifyPropertyChanged
{
    private ShortLanguagePicker? _languagePicker;

    public bool TextRows { get; init; } = true;

    public HeroVM(IReadOnlyList<HeroEntry> entries, bool languageRow)
    {
        Entries = entries;
        // Set only here and never raised, so a later change of language row needs a new HeroVM.
        ChipsRowVisibility = languageRow ? Visibility.Visible : Visibility.Collapsed;
    }

    public IReadOnlyList<HeroEntry> Entries { get; }

    public Visibility ChipsRowVisibility { get; }

    /// <summary>The page's language picker shown on the slide's row.</summary>
    public ShortLanguagePicker? LanguagePicker
    {
        get => _languagePicker;
        set
        {
            // Reference equality: assigning the same picker instance again raises no events.
            if (ReferenceEquals(_languagePicker, value))
                return;

            _languagePicker = value;
            Raise();
            // The visibility is derived from the picker, so it is announced alongside it.
            Raise(nameof(LanguagePickerVisibility));
        }
    }

    public Visibility LanguagePickerVisibility => LanguagePicker is not null ? Visibility.Visible : Visibility.Collapsed;

    /// <summary>Raised when the slider is asked to go back to its first entry.</summary>
    public event Action? Rewound;

    /// <summary>
    /// With no subscriber, rewinding does nothing.
    /// </summary>
    public void Rewind() => Rewound?.Invoke();

    /// <summary>Plays the slide's title.</summary>
    public Action<HeroEntry>? Play { get; init; }

    /// <summary>Opens the title's detail page.</summary>
    public Action<HeroEntry>? Open { get; init; }

    public event PropertyChangedEventHandler? PropertyChanged;

    private void Raise([CallerMemberName] string? name = null) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
}
