namespace Renteno.Iptv;

/// <summary>
/// The shape of the live cards for each <see cref="IptvLiveFormat"/>: the word it is stored as,
/// its picture ratio (height over width, as a card's ArtRatio) and how wide a card is.
/// </summary>
public static class IptvLiveLayout
{
    /// <summary>How far, as a share of the box ratio, a picture's own ratio may be off and still fill the box.</summary>
    const double FillTolerance = 0.15;

    /// <summary>The stored word back to a format; a missing or unknown word is Portrait.</summary>
    public static IptvLiveFormat Parse(string? word) => word?.Trim().ToLowerInvariant() switch
    {
        "landscape" => IptvLiveFormat.Landscape,
        "square" => IptvLiveFormat.Square,
        _ => IptvLiveFormat.Portrait,
    };

    /// <summary>The word a format is stored as.</summary>
    public static string Word(IptvLiveFormat format) => format switch
    {
        IptvLiveFormat.Landscape => "landscape",
        IptvLiveFormat.Square => "square",
        _ => "portrait",
    };

    /// <summary>Height over width: 3/2 for 2:3, 2/3 for 3:2, 1 for 1:1.</summary>
    public static double Ratio(IptvLiveFormat format) => format switch
    {
        IptvLiveFormat.Landscape => 2.0 / 3.0,
        IptvLiveFormat.Square => 1.0,
        _ => 1.5,
    };

    /// <summary>
    /// A landscape card spans two standard columns and the gap between them, so its picture keeps
    /// about the height of a poster; the other formats take one column.
    /// </summary>
    public static double CardWidth(IptvLiveFormat format, double standardWidth, double gap) =>
        format == IptvLiveFormat.Landscape ? standardWidth * 2 + gap : standardWidth;

    /// <summary>
    /// Whether a picture of this size fills a box of <paramref name="boxRatio"/> (height over width)
    /// without losing much to the crop. A picture with no size never does.
    /// </summary>
    public static bool ArtworkFills(double width, double height, double boxRatio) =>
        width > 0 && height > 0 && boxRatio > 0 && Math.Abs(height / width - boxRatio) <= boxRatio * FillTolerance;
}
