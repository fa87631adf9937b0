namespace Renteno.Helpers;

/// <summary>
/// Artwork addresses as the cards bind them.
/// </summary>
public static class Images
{
    /// <summary>
    /// The address a card binds for artwork that a provider serves to its own agent. A bound
    /// poster is fetched by WPF itself, which sends no header of the caller's choosing, so there
    /// is nowhere for <paramref name="userAgent"/> to ride and the address is returned as given:
    /// rewriting it would only make the poster fail to load.
    /// </summary>
    public static string WithUserAgent(string url, string userAgent) => url;
}
