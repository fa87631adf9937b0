namespace Renteno.Storage;

/// <summary>
/// The Library page's arrangement, without the store or the UI — the folders
/// saved as comma-separated keys. A saved key that no longer names a folder is
/// skipped, and folders the saved order lacks follow in the shipped order.
/// </summary>
public static class LibraryOrderRules
{
    /// <summary>The folders in the order the page shipped with.</summary>
    public static readonly IReadOnlyList<LibrarySection> Default = Enum.GetValues<LibrarySection>();

    /// <summary>The key a folder is saved under.</summary>
    public static string KeyOf(LibrarySection s) => s switch
    {
        LibrarySection.Continue => "continue",
        LibrarySection.FavMovies => "favmovie",
        LibrarySection.FavSeries => "favtv",
        LibrarySection.FavAnime => "favanime",
        LibrarySection.FavShort => "favshort",
        LibrarySection.FavPeople => "favpeople",
        _ => "favchannels",
    };

    public static LibrarySection? OfKey(string key)
    {
        // Linear over seven folders; an unknown key gives null, and the callers skip it.
        foreach (var s in Default) if (KeyOf(s) == key) return s;
        return null;
    }

    public static List<LibrarySection> FromKeys(string? raw)
    {
        var order = new List<LibrarySection>();
        foreach (var key in (raw ?? "").Split(',', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries))
        {
            // Duplicate keys keep their first place only, so the order never lists a folder twice.
            if (OfKey(key) is { } section && !order.Contains(section)) order.Add(section);
        }
        // Folders added after an order was saved join at the end in shipped order, so every folder
        // appears exactly once.
        foreach (var section in Default) if (!order.Contains(section)) order.Add(section);
        return order;
    }

    /// <summary>The folders hidden from the page, read from comma-separated keys.</summary>
    public static HashSet<LibrarySection> HiddenFromKeys(string? raw)
    {
        var hidden = new HashSet<LibrarySection>();
        foreach (var key in (raw ?? "").Split(',', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries))
        {
            // Unknown keys are ignored, so a file naming only removed folders hides nothing.
            if (OfKey(key) is { } section) hidden.Add(section);
        }
        return hidden;
    }

    /// <summary>The hidden file's value, keys in shipped order: "" for nothing hidden, read back by <see cref="HiddenFromKeys"/>.</summary>
    public static string HiddenToKeys(IReadOnlySet<LibrarySection> hidden) =>
        string.Join(",", Default.Where(hidden.Contains).Select(KeyOf));

    /// <summary>
    /// True when a favourite belongs under a folder that shows — Series or Movies by its type, and
    /// either of the two when the type is not known.
    /// </summary>
    public static bool FilmFavouriteVisible(IReadOnlySet<LibrarySection> hidden, bool? isSeries) =>
        isSeries switch
        {
            true => !hidden.Contains(LibrarySection.FavSeries),
            false => !hidden.Contains(LibrarySection.FavMovies),
            null => !hidden.Contains(LibrarySection.FavMovies) || !hidden.Contains(LibrarySection.FavSeries),
        };

    /// <summary>True when People — the folder that draws its cards from the people list, not FavoritesStore — counts toward the page. A turned-off People line does not hold the page open on its own.</summary>
    public static bool PeopleDraw(int count, IReadOnlySet<LibrarySection> hidden) =>
        count > 0 && !hidden.Contains(LibrarySection.FavPeople);

    /// <summary>
    /// The arrangement with one folder moved a place along; a move off either end is a no-op, so the
    /// buttons can stay enabled and still never reach outside the list.
    /// </summary>
    public static List<LibrarySection> Moved(IReadOnlyList<LibrarySection> current, LibrarySection section, int delta)
    {
        var order = current.ToList();
        // A section missing from the order leaves it as it is, and so does a move past either end,
        // such as delta -1 from index 0.
        var from = order.IndexOf(section);
        var to = from + delta;
        if (from < 0 || to < 0 || to >= order.Count) return order;
        order.RemoveAt(from);
        // Inserting at the target index after removing yields a swap for a delta of ±1, e.g. index
        // 2 with delta 1 goes to 3.
        order.Insert(to, section);
        return order;
    }

    /// <summary>The file value, or null for the shipped order, which is never written.</summary>
    public static string? ToKeys(IReadOnlyList<LibrarySection> order) =>
        order.SequenceEqual(Default) ? null : string.Join(",", order.Select(KeyOf));
}
