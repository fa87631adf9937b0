/*
 * Four plain enums for storage-side choices: library sections, lockable content areas, PIN grace
 * answers and poster tag corners.
 */
namespace Renteno.Storage;

public enum LibrarySection
{
    Continue,
    FavMovies,
    FavSeries,
    FavAnime,
    FavShort,
    FavChannels,
    FavPeople
}

public enum LockedContent
{
    Catalogue,
    Anime,
    Short,
    Iptv,
    Music
}

public enum PinGraceAnswer
{
    Ask,
    Granted,
    SkipToNewPin
}

public enum PosterTagCorner
{
    TopLeft,
    TopRight,
    BottomLeft,
    BottomRight
}
