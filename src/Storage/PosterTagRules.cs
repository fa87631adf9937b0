namespace Renteno.Storage;

/// <summary>
/// Poster tags — the 4K mark and whatever else a catalog gives a card — and where on the
/// picture they sit. One corner, one notation, defined once.
/// </summary>
public static class PosterTagRules
{
    /// <summary>The corner used when nothing valid is stored.</summary>
    public const PosterTagCorner Standard = PosterTagCorner.BottomRight;

    /// <summary>The stored value, or off when none is stored.</summary>
    public static bool TagsVisible(bool? stored) => stored ?? false;

    /// <summary>
    /// The word a corner is written down as. It is the key in the config file, so it
    /// stays exactly what it has always been.
    /// </summary>
    public static string WordOf(PosterTagCorner corner) => corner switch
    {
        PosterTagCorner.TopLeft => "topleft",
        PosterTagCorner.TopRight => "topright",
        PosterTagCorner.BottomLeft => "bottomleft",
        _ => "bottomright",
    };

    /// <summary>
    /// Reads a stored word. Unknown and missing mean the standard corner —
    /// never a rejection, so a hand-edited file degrades to the default.
    /// </summary>
    public static PosterTagCorner FromStored(string word) => word switch
    {
        "topleft" => PosterTagCorner.TopLeft,
        "topright" => PosterTagCorner.TopRight,
        "bottomleft" => PosterTagCorner.BottomLeft,
        "bottomright" => PosterTagCorner.BottomRight,
        _ => Standard,
    };

    public static bool IsTop(PosterTagCorner corner) =>
        corner is PosterTagCorner.TopLeft or PosterTagCorner.TopRight;

    public static bool IsLeft(PosterTagCorner corner) =>
        corner is PosterTagCorner.TopLeft or PosterTagCorner.BottomLeft;

    /// <summary>
    /// Whether the rating badge holds the right-hand side of its caption row. Only when it is
    /// placed over the picture and a shown tag has taken the top-left corner.
    /// </summary>
    public static bool RatingOnRight(bool tagsShown, PosterTagCorner corner, bool ratingOver) =>
        ratingOver && tagsShown && corner == PosterTagCorner.TopLeft;

    /// <summary>
    /// Whether the tag should start above the caption. Only a bottom corner can reach the
    /// caption, and only once there is a caption over the picture for it to reach.
    /// </summary>
    public static bool LiftsAboveCaption(PosterTagCorner corner, bool captionOver) =>
        captionOver && !IsTop(corner);
}
