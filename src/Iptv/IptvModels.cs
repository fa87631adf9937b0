namespace Renteno.Iptv;

/// <summary>
/// What the tester said about one source - the two screens translate these on their own side
/// </summary>
public enum IptvFailure
{
    /// <summary>
    /// Empty is for a source that answered but gave nothing to list, as opposed to the network
    /// failing.
    /// </summary>
    Auth,
    Expired,
    Network,
    Empty,
    Rejected,
    TooLarge
}

/// <summary>
/// The app's own vocabulary for streams, kept apart from the Xtream Codes words so every screen speaks one
/// language
/// </summary>
public enum IptvKind
{
    /// <summary>
    /// An endless channel - rolling EPGs and the server's own now-playing line
    /// </summary>
    Live,
    /// <summary>
    /// A finite title with its own identity - resumable, progress tracked
    /// </summary>
    Movie,
    /// <summary>
    /// Episodic - one entry per episode
    /// </summary>
    Series
}

/// <summary>
/// The picture shape a live channel's thumbnail takes - a poster, a backdrop, or a square cover
/// </summary>
public enum IptvLiveFormat
{
    /// <summary>
    /// 2:3 - a poster, or a logo best shown that way
    /// </summary>
    Portrait,
    /// <summary>
    /// 3:2 - a backdrop still
    /// </summary>
    Landscape,
    /// <summary>
    /// 1:1 - a square cover, such as an album cover
    /// </summary>
    Square
}

/// <summary>
/// Why an m3u name was turned away
/// </summary>
public enum IptvNameProblem
{
    /// <summary>
    /// None means the name was accepted; the others say why it was turned away.
    /// </summary>
    None,
    Empty,
    TooLong,
    Taken
}

/// <summary>
/// Why a picked file could not become a source's playlist
/// </summary>
public enum M3uFileError
{
    TooLarge,
    NotM3u,
    BadName
}

/// <summary>
/// What a check of an m3u source turned up - shown to the user as one line
/// </summary>
public enum M3uProblem
{
    MissingUrl,
    BadUrl,
    Expiring
}
