namespace Renteno.Storage;

/// <summary>The ratings corner's three choices over posters — hidden, placed over the picture, or placed under the whole card.</summary>
public static class PosterRatingRules
{
    public const string Hidden = "hidden";
    public const string Over = "over";
    public const string Below = "below";

    /// <summary>
    /// The mode for this load. A stored mode that is one of the three wins; otherwise the old
    /// switch decides — true → Over, false → Hidden, never set → Below.
    /// </summary>
    public static string Resolve(string storedMode, bool? storedSwitch) =>
        storedMode is Hidden or Over or Below ? storedMode
        : storedSwitch == true ? Over
        : storedSwitch == false ? Hidden
        : Below;
}
