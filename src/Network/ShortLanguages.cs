using System.Collections.Generic;

namespace Renteno.Network;

/// <summary>Default + catalogue of languages. <see cref="Code"/> is what a caller puts in ?lang=.</summary>
public sealed record ShortLanguage(string Code, string Name)
{
    /// <summary>
    /// Label mirrors Name so bindings expecting either show the same text.
    /// </summary>
    public string Label => Name;
    public override string ToString() => Name;
}
public sealed record ShortLanguages(string Default, List<ShortLanguage> Items);
