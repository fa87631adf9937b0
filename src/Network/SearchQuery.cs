namespace Renteno.Network;

/// <summary>
/// The shape of a lookup's key: trimmed, and a single character is no search at all.
/// </summary>
public static class SearchQuery
{
    public static string? Of(string raw)
    {
        // Trim removes surrounding whitespace, so "  a " gives null.
        var q = raw.Trim();
        return q.Length < 2 ? null : q;
    }
}
