/*
 * Holds icon glyphs as SVG path-data strings, plus one shared stroke width, all as compile-time
 * constants. A Duo partner copies some closed subpaths of the same-named glyph word for word. The
 * three volume glyphs are built by appending strokes to one private speaker body. Several glyphs
 * are mirror images of another, with each x becoming 24 − x. The coordinates here stay inside 0 to
 * 24.
 */
namespace Renteno.Helpers;

/// <summary>
/// Because Stroke is const, its value is copied into each referencing site at build time, so a
/// change reaches other assemblies only after they rebuild.
/// </summary>
public static class AuraIconFamily
{
    /// <summary>
    /// The stroke width every outlined glyph of the family shares
    /// </summary>
    public const double Stroke = 1.75;
}

/// <summary>
/// Aura's glyph paths - navigation, state and player control marks
/// </summary>
public static class AuraIconPaths
{
    /// <summary>
    /// Library is the bookmark body plus one open stroke, and LibraryDuo repeats only the body.
    /// Editing the body in one string leaves the other stale, so both must change together.
    /// </summary>
    public const string Library = "M7 3.5h10A1.5 1.5 0 0 1 18.5 5v14.6a.7.7 0 0 1-1.1.58L12 16.5l-5.4 3.68a.7.7 0 0 1-1.1-.58V5A1.5 1.5 0 0 1 7 3.5zM9.5 8h5";
    public const string LibraryDuo = "M7 3.5h10A1.5 1.5 0 0 1 18.5 5v14.6a.7.7 0 0 1-1.1.58L12 16.5l-5.4 3.68a.7.7 0 0 1-1.1-.58V5A1.5 1.5 0 0 1 7 3.5z";

    /// <summary>
    /// Film's first subpath, the lower closed box, is exactly FilmDuo; everything after it is an
    /// open stroke.
    /// </summary>
    public const string Film = "M4 10h16v8a2 2 0 0 1-2 2H6a2 2 0 0 1-2-2zM4 10V7a2 2 0 0 1 2-2h12a2 2 0 0 1 2 2v3M9.2 5L7 10M13.8 5l-2.2 5M18.4 5l-2.2 5";
    public const string FilmDuo = "M4 10h16v8a2 2 0 0 1-2 2H6a2 2 0 0 1-2-2z";
    public const string Series = "M5.5 7h13A2.5 2.5 0 0 1 21 9.5v8a2.5 2.5 0 0 1-2.5 2.5h-13A2.5 2.5 0 0 1 3 17.5v-8A2.5 2.5 0 0 1 5.5 7zM8.5 3L12 6.5 15.5 3";
    public const string SeriesDuo = "M5.5 7h13A2.5 2.5 0 0 1 21 9.5v8a2.5 2.5 0 0 1-2.5 2.5h-13A2.5 2.5 0 0 1 3 17.5v-8A2.5 2.5 0 0 1 5.5 7z";
    /// <summary>
    /// Anime holds two closed star shapes, yet AnimeDuo repeats only the first, larger one, so not
    /// every closed subpath is carried into the Duo.
    /// </summary>
    public const string Anime = "M11 3c.6 4.2 2.8 6.4 7 7-4.2.6-6.4 2.8-7 7-.6-4.2-2.8-6.4-7-7 4.2-.6 6.4-2.8 7-7zM18.5 15.5c.25 1.6 1 2.35 2.5 2.5-1.5.25-2.25 1-2.5 2.5-.25-1.5-1-2.25-2.5-2.5 1.5-.15 2.25-.9 2.5-2.5z";
    public const string AnimeDuo = "M11 3c.6 4.2 2.8 6.4 7 7-4.2.6-6.4 2.8-7 7-.6-4.2-2.8-6.4-7-7 4.2-.6 6.4-2.8 7-7z";
    /// <summary>
    /// Short also closes its inner triangle with z, but ShortDuo keeps only the outer rounded
    /// frame.
    /// </summary>
    public const string Short = "M9.5 3h5A2.5 2.5 0 0 1 17 5.5v13a2.5 2.5 0 0 1-2.5 2.5h-5A2.5 2.5 0 0 1 7 18.5v-13A2.5 2.5 0 0 1 9.5 3zM4 7.5v9M20 7.5v9M11 9.8v4.4a.5.5 0 0 0 .76.43l3.5-2.2a.5.5 0 0 0 0-.86l-3.5-2.2a.5.5 0 0 0-.76.43z";
    public const string ShortDuo = "M9.5 3h5A2.5 2.5 0 0 1 17 5.5v13a2.5 2.5 0 0 1-2.5 2.5h-5A2.5 2.5 0 0 1 7 18.5v-13A2.5 2.5 0 0 1 9.5 3z";
    public const string Iptv = "M12 8.4a1.6 1.6 0 1 0 0 3.2 1.6 1.6 0 0 0 0-3.2zM8.2 6.2a5.4 5.4 0 0 0 0 7.6M15.8 6.2a5.4 5.4 0 0 1 0 7.6M5.4 3.4a9.4 9.4 0 0 0 0 13.2M18.6 3.4a9.4 9.4 0 0 1 0 13.2M12 13v7.5M9.5 20.5h5";
    public const string IptvDuo = "M12 8.4a1.6 1.6 0 1 0 0 3.2 1.6 1.6 0 0 0 0-3.2z";
    public const string Search = "M10.5 4a6.5 6.5 0 1 0 0 13 6.5 6.5 0 0 0 0-13zM15.3 15.3L20 20M7.4 9.4a3.3 3.3 0 0 1 2-2";
    public const string SearchDuo = "M10.5 4a6.5 6.5 0 1 0 0 13 6.5 6.5 0 0 0 0-13z";
    /// <summary>
    /// Here the Duo is not the first subpath: SettingsDuo repeats the two circles that come last.
    /// The four bars stop at the circle edges; for example, the circle centred at x 15.2 with
    /// radius 2.2 leaves the gap from 13 to 17.4.
    /// </summary>
    public const string Settings = "M4 7.5h9M17.4 7.5H20M4 16.5h2.6M11 16.5h9M15.2 5.3a2.2 2.2 0 1 0 0 4.4 2.2 2.2 0 0 0 0-4.4zM8.8 14.3a2.2 2.2 0 1 0 0 4.4 2.2 2.2 0 0 0 0-4.4z";
    public const string SettingsDuo = "M15.2 5.3a2.2 2.2 0 1 0 0 4.4 2.2 2.2 0 0 0 0-4.4zM8.8 14.3a2.2 2.2 0 1 0 0 4.4 2.2 2.2 0 0 0 0-4.4z";
    /// <summary>
    /// Back is ChevronRight mirrored: under 24 − x, 15 becomes 9 and the relative x steps change
    /// sign.
    /// </summary>
    public const string Back = "M15 5l-7 7 7 7";
    public const string ArrowBack = "M19 12H5.5M11 6l-6 6 6 6";
    public const string ChevronRight = "M9 5l7 7-7 7";
    /// <summary>
    /// ChevronDown and ChevronUp are vertical mirrors of each other, with y 9 and y 15 swapping
    /// places under 24 − y.
    /// </summary>
    public const string ChevronDown = "M6 9l6 6 6-6";
    public const string ChevronUp = "M6 15l6-6 6 6";
    public const string ToTop = "M6 5h12M12 20V9M7 14l5-5 5 5";
    public const string Check = "M5 12l5 5 9-10";
    public const string Filter = "M4 6h16M7 12h10M10 18h4";
    public const string Sort = "M7 4v16M3.5 16.5L7 20l3.5-3.5M17 20V4M13.5 7.5L17 4l3.5 3.5";
    public const string Close = "M6 6l12 12M18 6L6 18";
    /// <summary>
    /// Play and PlayFill are identical strings but independent constants, so an edit to one does
    /// not carry over to the other.
    /// </summary>
    public const string Play = "M8 5.3v13.4a1.3 1.3 0 0 0 2 1.1l10.6-6.7a1.3 1.3 0 0 0 0-2.2L10 4.2a1.3 1.3 0 0 0-2 1.1z";
    public const string Lock = "M6 11h12v9H6zM8.5 11V8a3.5 3.5 0 0 1 7 0v3";
    /// <summary>
    /// LockOpen keeps Lock's body, but its shackle arc ends at a relative 6.9, −.8 instead of 7, 0
    /// and drops the closing v3, so one side stays raised.
    /// </summary>
    public const string LockOpen = "M6 11h12v9H6zM8.5 11V8a3.5 3.5 0 0 1 6.9-.8";
    public const string Telegram = "M21 4L3 11l6 2.5L19 7l-8 8 .5 6 3.5-4.5 4 3z";
    public const string Heart = "M12 20.5c-.3 0-.6-.1-.8-.3C7.6 17.3 3.5 14 3.5 9.4 3.5 6.6 5.6 4.5 8.2 4.5c1.6 0 2.9.8 3.8 2 .9-1.2 2.2-2 3.8-2 2.6 0 4.7 2.1 4.7 4.9 0 4.6-4.1 7.9-7.7 10.8-.2.2-.5.3-.8.3z";
    public const string Menu = "M4 6h16M4 12h16M4 18h10";
    public const string Info = "M12 8v5M12 16.5h.01M12 3a9 9 0 1 0 0 18 9 9 0 0 0 0-18z";
    public const string Eye = "M2 12s4-7 10-7 10 7 10 7-4 7-10 7S2 12 2 12zM12 9a3 3 0 1 0 0 6 3 3 0 0 0 0-6z";
    public const string EyeOff = "M3 3l18 18M10.6 6.1A9.6 9.6 0 0 1 12 6c6 0 10 6 10 6a17 17 0 0 1-3.2 3.8M6.6 6.6C3.9 8.4 2 12 2 12s4 7 10 7c1.8 0 3.4-.6 4.8-1.4";
    public const string Home = "M4 11l8-7 8 7v9H4z";
    public const string Order = "M8 6h12M8 12h12M8 18h12M4 6h.01M4 12h.01M4 18h.01";
    public const string Refresh = "M20 12a8 8 0 1 1-2.3-5.7M20 4v4h-4";
    public const string Audio = "M6 4.5h12a3 3 0 0 1 3 3V14a3 3 0 0 1-3 3h-5.2l-4.1 3.1a.6.6 0 0 1-.96-.48V17H6a3 3 0 0 1-3-3V7.5a3 3 0 0 1 3-3zM8 9.5V12M11 8v5.5M14 9v3.5M17 10v1.5";
    public const string AudioDuo = "M6 4.5h12a3 3 0 0 1 3 3V14a3 3 0 0 1-3 3h-5.2l-4.1 3.1a.6.6 0 0 1-.96-.48V17H6a3 3 0 0 1-3-3V7.5a3 3 0 0 1 3-3z";
    /// <summary>
    /// MusicNavDuo is the circle drawn last in MusicNav, not the stem and bar that begin the path.
    /// </summary>
    public const string MusicNav = "M9 18V5.6a1 1 0 0 1 .76-.97l8-2a1 1 0 0 1 1.24.97v2.8a1 1 0 0 1-.76.97L9 9.4M9 18a2.5 2.5 0 1 1-5 0 2.5 2.5 0 0 1 5 0z";
    public const string MusicNavDuo = "M9 18a2.5 2.5 0 1 1-5 0 2.5 2.5 0 0 1 5 0z";
    public const string Cc = "M6 5.5h12a3 3 0 0 1 3 3v7a3 3 0 0 1-3 3H6a3 3 0 0 1-3-3v-7a3 3 0 0 1 3-3zM10.8 10a2.3 2.3 0 1 0 0 4M16.8 10a2.3 2.3 0 1 0 0 4";
    public const string CcDuo = "M6 5.5h12a3 3 0 0 1 3 3v7a3 3 0 0 1-3 3H6a3 3 0 0 1-3-3v-7a3 3 0 0 1 3-3z";
    public const string WifiOff = "M3 3l18 18M8.5 16.5a5 5 0 0 1 7 0M5 13a10 10 0 0 1 5.2-2.8M19 13a10 10 0 0 0-2.4-1.8M2 8.8a15 15 0 0 1 4.3-2.6M22 8.8A15 15 0 0 0 10.7 5M12 20h.01";
    public const string Server = "M4 4h16v6H4zM4 14h16v6H4zM8 7h.01M8 17h.01";
    public const string Wrench = "M14.7 6.3a4 4 0 0 0-5.4 5.4L3 18l3 3 6.3-6.3a4 4 0 0 0 5.4-5.4l-2.6 2.6-2.4-.6-.6-2.4z";
    public const string Backspace = "M9 5h11v14H9l-6-7zM12 9.5l5 5M17 9.5l-5 5";
    public const string Star = "M12 3.2l2.5 5.3 5.8.7a.5.5 0 0 1 .28.86l-4.3 4 1.1 5.7a.5.5 0 0 1-.73.53L12 15.5l-5.1 2.8a.5.5 0 0 1-.73-.53l1.1-5.7-4.3-4a.5.5 0 0 1 .28-.86l5.8-.7z";
    /// <summary>
    /// Each vertical line is cut where its circle sits. The left line stops at y 9 and resumes at
    /// 13.4, around the circle centred at y 11.2 with radius 2.2. PlayerGearDuo repeats the three
    /// circles.
    /// </summary>
    public const string PlayerGear = "M6 4v5M6 13.4V20M12 4v9.6M12 18v2M18 4v1.6M18 10v10M6 9a2.2 2.2 0 1 0 0 4.4 2.2 2.2 0 0 0 0-4.4zM12 13.6a2.2 2.2 0 1 0 0 4.4 2.2 2.2 0 0 0 0-4.4zM18 5.6a2.2 2.2 0 1 0 0 4.4 2.2 2.2 0 0 0 0-4.4z";
    public const string PlayerGearDuo = "M6 9a2.2 2.2 0 1 0 0 4.4 2.2 2.2 0 0 0 0-4.4zM12 13.6a2.2 2.2 0 1 0 0 4.4 2.2 2.2 0 0 0 0-4.4zM18 5.6a2.2 2.2 0 1 0 0 4.4 2.2 2.2 0 0 0 0-4.4z";
    public const string FullscreenEnter = "M4 9V6.5A2.5 2.5 0 0 1 6.5 4H9M15 4h2.5A2.5 2.5 0 0 1 20 6.5V9M20 15v2.5a2.5 2.5 0 0 1-2.5 2.5H15M9 20H6.5A2.5 2.5 0 0 1 4 17.5V15";
    /// <summary>
    /// Exit turns Enter's corners inward: Enter's top-left bends around 4,4, while Exit's runs from
    /// 9,4 and bends toward 9,9.
    /// </summary>
    public const string FullscreenExit = "M9 4v2.5A2.5 2.5 0 0 1 6.5 9H4M15 4v2.5A2.5 2.5 0 0 0 17.5 9H20M9 20v-2.5A2.5 2.5 0 0 0 6.5 15H4M15 20v-2.5a2.5 2.5 0 0 1 2.5-2.5H20";

    // The replay mark
    public const string Rewind = "M5.1 8A8 8 0 1 0 12 4M14.4 1.6L12 4l2.4 2.4";
    // The forward mark - the replay mark mirrored
    public const string Forward = "M18.9 8A8 8 0 1 1 12 4M9.6 1.6L12 4l-2.4 2.4";
    public const string Pause = "M6.5 5.5A1.5 1.5 0 0 1 8 4h1.5A1.5 1.5 0 0 1 11 5.5v13A1.5 1.5 0 0 1 9.5 20H8a1.5 1.5 0 0 1-1.5-1.5zM13 5.5A1.5 1.5 0 0 1 14.5 4H16a1.5 1.5 0 0 1 1.5 1.5v13A1.5 1.5 0 0 1 16 20h-1.5a1.5 1.5 0 0 1-1.5-1.5z";
    public const string PlayFill = "M8 5.3v13.4a1.3 1.3 0 0 0 2 1.1l10.6-6.7a1.3 1.3 0 0 0 0-2.2L10 4.2a1.3 1.3 0 0 0-2 1.1z";

    // The episode marks - the skip glyph beside its own bar
    public const string PrevEpisode = "M19.5 6.4v11.2a1.2 1.2 0 0 1-1.86 1l-8.4-5.6a1.2 1.2 0 0 1 0-2l8.4-5.6a1.2 1.2 0 0 1 1.86 1zM6 5h.3a1.3 1.3 0 0 1 1.3 1.3v11.4A1.3 1.3 0 0 1 6.3 19H6a1.3 1.3 0 0 1-1.3-1.3V6.3A1.3 1.3 0 0 1 6 5z";
    /// <summary>
    /// NextEpisode mirrors PrevEpisode under 24 − x: the body's start moves from 19.5 to 4.5 and
    /// the bar from 6 to 18, and each arc's sweep flag flips from 1 to 0.
    /// </summary>
    public const string NextEpisode = "M4.5 6.4v11.2a1.2 1.2 0 0 0 1.86 1l8.4-5.6a1.2 1.2 0 0 0 0-2L6.36 5.4a1.2 1.2 0 0 0-1.86 1zM18 5h.3a1.3 1.3 0 0 1 1.3 1.3v11.4a1.3 1.3 0 0 1-1.3 1.3H18a1.3 1.3 0 0 1-1.3-1.3V6.3A1.3 1.3 0 0 1 18 5z";

    // Seek - the double chevron pair
    public const string SeekForward = "M5.5 6.5l5.5 5.5-5.5 5.5M12.5 6.5L18 12l-5.5 5.5";
    /// <summary>
    /// SeekBack mirrors SeekForward under 24 − x, so 5.5 becomes 18.5 and 12.5 becomes 11.5.
    /// </summary>
    public const string SeekBack = "M18.5 6.5L13 12l5.5 5.5M11.5 6.5L6 12l5.5 5.5";

    // Speaker body shared by the volume marks
    private const string Speaker = "M4.5 9.5h2.8l4.3-3.6a.6.6 0 0 1 1 .46v11.3a.6.6 0 0 1-1 .46L7.3 14.5H4.5a1 1 0 0 1-1-1v-3a1 1 0 0 1 1-1z";

    /// <summary>
    /// Speaker ends in z and each suffix opens with M, so plain concatenation gives one valid path
    /// with new subpaths. Adding two consts is itself a constant, which a const field requires.
    /// </summary>
    public const string VolumeOff = Speaker + "M16.5 9.5l5 5M21.5 9.5l-5 5";
    public const string VolumeLow = Speaker + "M16 9.2a4 4 0 0 1 0 5.6";
    /// <summary>
    /// VolumeHigh is VolumeLow's inner arc plus an outer arc of radius 8 that spans y 6.5 to 17.5.
    /// </summary>
    public const string VolumeHigh = Speaker + "M16 9.2a4 4 0 0 1 0 5.6M18.8 6.5a8 8 0 0 1 0 11";

    // Ordinary line marks
    public const string Gift = "M4 11h16v9H4zM3 7h18v4H3zM12 7v13M12 7C10.5 4 7 3.5 7 5.5S10 7 12 7c2 0 5-.5 5-1.5S13.5 4 12 7";
    /// <summary>
    /// The front square is drawn whole, while the back one is drawn only up to where the front
    /// begins, ending at x 9 and y 15.
    /// </summary>
    public const string Copy = "M9 9h11v11H9zM15 9V4H4v11h5";
    public const string Share = "M12 3v12M8 7l4-4 4 4M5 12v8h14v-8";
    public const string Key = "M8 11a4 4 0 1 0 0 8 4 4 0 0 0 0-8zM10.8 12.2L19 4M16 7l3 3M14 9l2 2";
    public const string Chart = "M4 20h16M7 16v-5M12 16V6M17 16V9";
    public const string External = "M14 4h6v6M20 4l-9 9M18 14v6H4V6h6";
    /// <summary>
    /// Each side has an inward notch of radius 2 running from y 10 to 14, and the line at x 14
    /// splits the ticket.
    /// </summary>
    public const string Ticket = "M4 7h16v3a2 2 0 0 0 0 4v3H4v-3a2 2 0 0 0 0-4zM14 7v10";
}
