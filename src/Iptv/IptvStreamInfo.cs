namespace Renteno.Iptv;

/// <summary>
/// What a stream is made of, in a form that can be read on one line.
///
/// VLC keeps codecs as fourcc tags, which say little to whoever is deciding
/// whether to play it.
/// </summary>
public static class IptvStreamInfo
{
    /// <summary>
    /// "1080p" not "1920x1080": the width a provider reports is often an odd one
    /// (1916x940, a 17:9 crop of a 16:9 source), so the label is taken from the
    /// larger of the height and the 16:9 height of the width.
    /// </summary>
    public static string? ResolutionLabel(int width, int height)
    {
        if (width <= 0 || height <= 0) return null;
        // A crop keeps the picture's height and cuts its width, so the obvious size is
        // the height the picture is there to be seen at.
        var effective = Math.Max(height, width * 9 / 16);
        // 1916x940: 1916*9/16 = 1077, above 940, so the label is "1080p". Integer division rounds
        // down.
        return effective switch
        {
            >= 2000 => "4K",
            >= 1400 => "1440p",
            >= 1000 => "1080p",
            >= 700  => "720p",
            >= 540  => "576p",
            _       => $"{height}p",
        };
    }

    /// <summary>The four bytes a track's fourcc field holds, lowest byte first.</summary>
    public static string FourCc(uint code) =>
        new(new[]
        {
            (char)(code & 0xFF),
            (char)((code >> 8) & 0xFF),
            (char)((code >> 16) & 0xFF),
            (char)((code >> 24) & 0xFF),
        });

    public static string? VideoCodec(string? fourcc)
    {
        // Trimmed as well as lowercased, because a fourcc of three letters is padded with a space,
        // e.g. "mp3 ".
        var f = fourcc?.Trim().ToLowerInvariant();
        return f switch
        {
            null or "" => null,
            "h264" or "x264" or "avc1"            => "H.264",
            "hevc" or "h265" or "hvc1" or "hev1"  => "HEVC",
            "av01"                                => "AV1",
            "vp90" or "vp09"                      => "VP9",
            "mpgv" or "mp2v" or "mpg2"            => "MPEG-2",
            _                                     => f.ToUpperInvariant(),
        };
    }

    public static string? AudioCodec(string? fourcc)
    {
        var f = fourcc?.Trim().ToLowerInvariant();
        return f switch
        {
            null or "" => null,
            "mp4a" or "aac"             => "AAC",
            "ac-3" or "ac3" or "a52"    => "AC-3",
            "eac3"                      => "E-AC-3",
            "mpga" or "mp3"             => "MP3",
            "mp2a" or "mp2"             => "MP2",
            "opus"                      => "Opus",
            _                           => f.ToUpperInvariant(),
        };
    }

    /// <summary>
    /// How many channels are named as what instead of counted: "Mono", "2.0", "5.1",
    /// "7.1", anything else as "<c>6ch</c>".
    /// </summary>
    public static string? Channels(uint count) => count switch
    {
        0 => null,
        1 => "Mono",
        2 => "2.0",
        6 => "5.1",
        8 => "7.1",
        _ => $"{count}ch",
    };

    /// <summary>
    /// Uses the multiplication sign, not the letter x; zero or negative sizes give null, so Line
    /// drops them.
    /// </summary>
    public static string? Dimensions(int width, int height) =>
        width > 0 && height > 0 ? $"{width}×{height}" : null;

    /// <summary>
    /// Null and blank parts are left out, so missing fields leave no doubled separators.
    /// </summary>
    public static string Line(params string?[] parts) =>
        string.Join(" · ", parts.Where(p => !string.IsNullOrWhiteSpace(p)));
}
