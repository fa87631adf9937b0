namespace Renteno.Storage;

/// <summary>
/// One poster tag's name and its value, split apart.
///
/// <para>
/// They are one string in the catalog (the mark, a space, what it refers to). Splitting
/// them lets the corner show the mark alone and keep the rest for elsewhere.
/// </para>
/// </summary>
public static class PosterTagParts
{
    /// <summary>The name, then the value it refers to — null when there is no value.</summary>
    public static (string Name, string Value) Split(string tag)
    {
        // Null, empty or blank all give no name and no value.
        if (string.IsNullOrWhiteSpace(tag)) return (null, null);

        var text = tag.Trim();
        var gap = text.IndexOf(' ');

        // A tag with no space is all name, for example "4K" gives ("4K", null).
        if (gap < 0) return (text, null);

        // "4K HDR10 " gives ("4K", "HDR10"); "4K  " gives ("4K", null) after trimming.
        var value = text[(gap + 1)..].Trim();
        return (text[..gap], value.Length == 0 ? null : value);
    }
}
