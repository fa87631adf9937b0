/*
 * Maps each NavDestination to a fixed lowercase string id and back, with FromId finding a
 * destination by running every enum value through IdOf.
 */
namespace Renteno.Helpers;

/// <summary>
/// Stable string ids for every <see cref="NavDestination"/>, and the way back.
/// </summary>
public static class NavIds
{
    /// <summary>
    /// Any value without its own arm here gets "settings".
    /// </summary>
    public static string IdOf(NavDestination d) => d switch
    {
        NavDestination.Movies => "movies",
        NavDestination.Series => "series",
        NavDestination.Anime => "anime",
        NavDestination.Short => "short",
        NavDestination.Iptv => "iptv",
        NavDestination.Music => "music",
        NavDestination.Search => "search",
        NavDestination.Library => "library",
        _ => "settings",
    };

    public static NavDestination? FromId(string id)
    {
        // Scanning through IdOf keeps both directions in step; matching is exact and
        // case-sensitive, so "Movies" finds nothing.
        foreach (var d in System.Enum.GetValues<NavDestination>())
            if (IdOf(d) == id) return d;
        // Unknown ids give null.
        return null;
    }
}
