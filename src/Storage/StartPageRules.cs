namespace Renteno.Storage;

/// <summary>Which page a fresh launch opens on.</summary>
public static class StartPageRules
{
    /// <summary>
    /// The first choice on screen other than <paramref name="search"/>, search itself only
    /// when nothing else is on screen, or null when none is.
    /// Null means nothing to open and nothing to remember.
    /// </summary>
    public static T? FirstOpening<T>(IEnumerable<T> visibleInOrder, T search)
        where T : struct
    {
        var found = false;

        foreach (var choice in visibleInOrder)
        {
            // Search is only noted and skipped; the first non-search choice wins even when search
            // comes earlier.
            if (EqualityComparer<T>.Default.Equals(choice, search)) found = true;
            else return choice;
        }

        // For the order [Search, Home] the answer is Home; for [Search] it is Search; for an empty
        // list it is null.
        return found ? search : null;
    }
}
