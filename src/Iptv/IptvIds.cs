using System.Security.Cryptography;
using System.Text;

namespace Renteno.Iptv;

/// <summary>
/// An <see cref="IptvIds"/> id split back into its parts.
/// </summary>
/// <param name="Account"><see cref="IptvIds.AccountKey"/> of the account that minted the id.</param>
/// <param name="Kind">Which catalogue <paramref name="Id"/> lives in.</param>
/// <param name="Id">The provider's own id, verbatim.</param>
public sealed record IptvRef(string Account, IptvKind Kind, string Id);

/// <summary>
/// Synthetic ids for provider items, of the form <c>iptv:&lt;account&gt;:&lt;kind&gt;:&lt;id&gt;</c>, so they can be told
/// apart from other ids by their prefix alone.
/// </summary>
public static class IptvIds
{
    /// <summary>
    /// Prefix every synthetic id starts with.
    /// </summary>
    public const string Prefix = "iptv:";

    /// <summary>
    /// One-slot memo of the last account and its key, so repeated calls for the same account skip rehashing.
    /// </summary>
    private static Tuple<IptvAccount, string>? _memo;

    /// <summary>
    /// Whether <paramref name="id"/> starts with <see cref="Prefix"/>.
    /// </summary>
    public static bool IsIptvId(string id) => id.StartsWith(Prefix, StringComparison.Ordinal);

    /// <summary>
    /// Account fingerprint: the first five bytes of the SHA-256 of the account's identity, as ten lowercase hex characters.
    /// </summary>
    public static string AccountKey(IptvAccount account)
    {
        // The memo is read into a local once, so a concurrent swap cannot pair one account with
        // another's key.
        var v = _memo;
        // The == here uses IptvAccount's own equality; when it does not treat the two as equal,
        // the key is computed again.
        if (v is not null && v.Item1 == account)
        {
            return v.Item2;
        }

        var key = ComputeKey(account);
        // The account and key go in as one object, so readers never see one half updated without
        // the other.
        _memo = Tuple.Create(account, key);
        return key;
    }

    /// <summary>
    /// The actual fingerprint - split from AccountKey so the memo's one comparison decides reuse vs. rehash.
    /// </summary>
    private static string ComputeKey(IptvAccount account)
    {
        var identityText = Identity(account);
        // Five bytes give ten hex characters, e.g. a hash starting 3f a0 91 0c 7e gives
        // "3fa0910c7e": short enough for ids, not for secrets.
        return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(identityText)), 0, 5).ToLowerInvariant();
    }

    /// <summary>
    /// Everything that makes this account THIS account - server + username for xtream, the url for m3u, the file for a
    /// local playlist. The password is deliberately absent, so a password change keeps the same identity.
    /// </summary>
    private static string Identity(IptvAccount account) => account switch
    {
        XtreamAccount x => "x|" + x.Server.ToLowerInvariant() + "|" + x.Username,
        M3uAccount m => "m|" + m.Url,
        M3uFileAccount f => "f|" + f.File.ToLowerInvariant(),
        _ => "",
    };

    /// <summary>
    /// Key of the account's on-disk catalogue: the full SHA-256 of its identity, in lowercase hex.
    /// </summary>
    public static string CatalogueKey(IptvAccount account) =>
        Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(Identity(account)))).ToLowerInvariant();

    /// <summary>
    /// The kind's segment in an id.
    /// </summary>
    public static string Slug(IptvKind kind) => kind switch
    {
        IptvKind.Live => "live",
        IptvKind.Movie => "movie",
        _ => "series",
    };

    /// <summary>
    /// Composes the id of a provider item.
    /// </summary>
    public static string Of(IptvAccount account, IptvKind kind, string id) => $"{Prefix}{AccountKey(account)}:{Slug(kind)}:{id}";

    /// <summary>
    /// Composes the id of <paramref name="item"/>.
    /// </summary>
    public static string Of(IptvAccount account, IptvItem item) => Of(account, item.Kind, item.Id);

    /// <summary>
    /// Splits an id back into its parts. Null when it is not an id of this shape.
    /// </summary>
    public static IptvRef? Parse(string id)
    {
        if (!IsIptvId(id))
        {
            return null;
        }

        // The limit of 3 keeps any colons inside the provider's id in the last part, e.g.
        // "iptv:ab12:live:x:y" gives id "x:y".
        var parts = id.Substring(Prefix.Length).Split(':', 3);
        if (parts.Length != 3)
        {
            return null;
        }

        // Any kind segment other than the three slugs makes the whole id unparseable.
        IptvKind? kind = parts[1] switch
        {
            "live" => IptvKind.Live,
            "movie" => IptvKind.Movie,
            "series" => IptvKind.Series,
            _ => null,
        };

        // The account part is taken as is, without a length or hex check.
        return kind is { } k ? new IptvRef(parts[0], k, parts[2]) : null;
    }

    /// <summary>
    /// Whether <paramref name="id"/> was minted for <paramref name="account"/>.
    /// </summary>
    public static bool IsCurrent(string id, IptvAccount? account) =>
        account is not null && Parse(id) is { } r && r.Account == AccountKey(account);

    /// <summary>
    /// The provider ids among <paramref name="favoriteIds"/> that belong to <paramref name="account"/> and are of
    /// <paramref name="kind"/>.
    /// </summary>
    public static List<string> FavoriteProviderIds(IEnumerable<string> favoriteIds, IptvAccount account, IptvKind kind)
    {
        var key = AccountKey(account);
        // Favourites that are not iptv ids, are malformed, or belong to another account are
        // skipped, not reported.
        return favoriteIds.Select(Parse).OfType<IptvRef>().Where(r => r.Account == key && r.Kind == kind).Select(r => r.Id).ToList();
    }
}
