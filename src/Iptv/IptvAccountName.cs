namespace Renteno.Iptv;

/// <summary>
/// A subscription's nickname. Names must be unique inside the list, compared
/// by <see cref="Key"/>.
/// </summary>
public static class IptvAccountName
{
    /// <summary>
    /// The longest name, in text elements.
    /// </summary>
    public const int MaxLength = 60;

    /// <summary>
    /// Trim, then fold the Turkish İ/I/ı to plain i before the invariant
    /// lower-casing, so "İPTV" and "iptv" count as the same name.
    /// </summary>
    public static string Key(string name)
    {
        var chars = name.Trim().ToCharArray();
        for (int i = 0; i < chars.Length; i++)
            if (chars[i] is 'I' or '\u0130' or '\u0131') chars[i] = 'i';   // I  İ  ı
        return new string(chars).ToLowerInvariant();
    }

    /// <summary>
    /// The normalised name, or why it is not one. <paramref name="selfId"/>
    /// is the row being renamed: its own current label may be typed back.
    /// </summary>
    public static (string Value, IptvNameProblem Error) Check(
        string? raw, IReadOnlyList<IptvAccount> accounts, string selfId)
    {
        string value = (raw ?? "").Trim();
        if (value.Length == 0) return (value, IptvNameProblem.Empty);
        // Counted in text elements, so an emoji or a combining sequence counts as one character
        // toward the 60.
        if (new System.Globalization.StringInfo(value).LengthInTextElements > MaxLength)
            return (value, IptvNameProblem.TooLong);
        string key = Key(value);
        // Accounts without a nickname never clash, and the row being renamed is left out so it can
        // keep its own name.
        bool taken = accounts.Any(a => IptvAccountList.Id(a) != selfId &&
                                       a.Name is { } n && Key(n) == key);
        return (value, taken ? IptvNameProblem.Taken : IptvNameProblem.None);
    }
}
