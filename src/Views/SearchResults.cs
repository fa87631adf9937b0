using Renteno.Iptv;
using Renteno.Network;
using Renteno.Storage;

namespace Renteno.Views;

/// <summary>
/// What the Search page lists for the typed text: the account's catalogue as the IPTV page already
/// holds it, searched by IptvSearch, less what MenuLock hides. Offline: no request.
/// </summary>
public static class SearchResults
{
    /// <summary>
    /// Null while the text is no query (SearchQuery.Of); empty when no catalogue is cached for the
    /// account or nothing matches.
    /// </summary>
    public static List<IptvItem>? For(IptvAccount account, string text) =>
        SearchQuery.Of(text) is not { } query ? null
        : IptvRepository.CachedFor(account) is not { } catalogue ? []
        : IptvSearch.Match(catalogue, query).Where(i => !MenuLock.Hides(IptvIds.Of(account, i))).ToList();

    /// <summary>
    /// Loads the account's catalogue when none is cached, the disk copy first and else the network
    /// (<see cref="IptvRepository.LoadImplicitAsync"/>); a failed load leaves <see cref="For"/> finding nothing.
    /// </summary>
    public static async Task Load(IptvAccount account)
    {
        try { await IptvRepository.LoadImplicitAsync(account); }
        catch (IptvException) { }
    }
}
