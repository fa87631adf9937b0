namespace Renteno.ViewModels;

using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Renteno.Models;
using Renteno.Storage;

/// <summary>
/// <para>
/// One poster card of a grid or shelf: the title it shows, its star, how far it was watched and
/// what a click does. The template that draws it lives with the app's resources.
/// </para>
/// <para>
/// The star, the watched part and the label choice change while the card is on screen, so they
/// raise change notification; the rest is fixed when the card is built.
/// </para>
/// </summary>
public sealed class CardVM : INotifyPropertyChanged
{
    bool _isFavorite;
    double _watched;
    bool? _labelsOverride;

    public CardVM()
    {
        Open = new RelayCommand(() => OpenOverride?.Invoke());
        ToggleFavorite = new RelayCommand(() =>
        {
            // The hook runs first, so the entry is remembered before the store announces the star.
            BeforeFavoriteToggle?.Invoke();
            FavoritesStore.Toggle(Item);
        });
    }

    public ContentItem Item { get; init; } = new();

    public bool IsFavorite { get => _isFavorite; set => Set(ref _isFavorite, value); }

    /// <summary>
    /// The watched part, 0 to 1.
    /// </summary>
    public double Watched { get => _watched; set => Set(ref _watched, value); }

    public bool CanRemoveFromContinue { get; init; }

    /// <summary>
    /// A click starts playing rather than opening the title.
    /// </summary>
    public bool PlaysDirectly { get; init; }

    /// <summary>
    /// What a click does; null leaves the card with nothing to open.
    /// </summary>
    public Action? OpenOverride { get; init; }

    public Action? BeforeFavoriteToggle { get; init; }

    /// <summary>
    /// The artwork is fitted inside the frame rather than cropped to fill it (a channel logo).
    /// </summary>
    public bool FitArtwork { get; init; }

    /// <summary>
    /// Shows or hides the title labels whatever the poster setting says; null follows it.
    /// </summary>
    public bool? LabelsOverride { get => _labelsOverride; set => Set(ref _labelsOverride, value); }

    /// <summary>
    /// Height over width of the artwork frame; 1.5 is the poster shape.
    /// </summary>
    public double ArtRatio { get; init; } = 1.5;

    /// <summary>
    /// The click: runs <see cref="OpenOverride"/>.
    /// </summary>
    public ICommand Open { get; }

    /// <summary>
    /// The star: runs <see cref="BeforeFavoriteToggle"/>, then flips the title in the favourites.
    /// </summary>
    public ICommand ToggleFavorite { get; }

    /// <summary>
    /// A catalogue title's card, starred and watched as the stores hold it. A continue-row card
    /// both plays directly and may be removed from the row.
    /// </summary>
    public static CardVM From(ContentItem item, bool continueRow) => new()
    {
        Item = item,
        IsFavorite = FavoritesStore.Contains(item.ImdbId),
        Watched = WatchStore.FractionFor(item.ImdbId),
        CanRemoveFromContinue = continueRow,
        PlaysDirectly = continueRow,
    };

    /// <summary>
    /// A latest episode's card: its series, drawn with the episode's still.
    /// </summary>
    public static CardVM From(EpisodeCard card) =>
        From(new ContentItem { ImdbId = card.ImdbId, Title = card.Title, Type = "tv", PosterUrl = card.StillUrl }, false);

    public event PropertyChangedEventHandler? PropertyChanged;

    void Set<T>(ref T field, T value, [CallerMemberName] string? name = null)
    {
        if (Equals(field, value)) return;
        field = value;
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }
}
