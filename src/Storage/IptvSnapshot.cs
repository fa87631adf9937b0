/*
 * Turns catalogue items into stored rows and back, keeping eight fields.
 */
using Renteno.Iptv;

namespace Renteno.Storage;

/// <summary>
/// One catalogue row in its stored form.
/// </summary>
public sealed record IptvSnapshot(IptvKind Kind, string Id, string Name, string? Icon, string? CategoryId, string? Ext, string? Rating, string? Year)
{
    /// <summary>
    /// The two item values a row doesn't keep come back null.
    /// </summary>
    public IptvItem ToItem() => new(Kind, Id, Name, Icon, CategoryId, Ext, null, Rating, Year, null);
    public static IptvSnapshot Of(IptvItem item) => new(item.Kind, item.Id, item.Name, item.Icon, item.CategoryId, item.Ext, item.Rating, item.Year);
}
