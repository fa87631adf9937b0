using System.Linq;

namespace Renteno.Iptv;

/// <summary>A per-tab memo with a single slot.</summary>
/// <remarks>
///     One entry per tab, keyed on every input a build reads: the account,
///     the catalogue and the tab's arrangement by reference, the locks, the
///     favourites and the two bucket names.
/// </remarks>
public sealed class IptvArrangedMemo
{
    private int _builds;

    /// <summary>
    /// Volatile read, since Build bumps the count with Interlocked outside _gate.
    /// </summary>
    public int Builds => Volatile.Read(ref _builds);

    public IptvSection Get(Inputs inputs)
    {
        if (Peek(inputs) is { } hit)
        {
            return hit;
        }

        // BUILD OUTSIDE THE SLOT LOCK.
        // _buildGate lets the next caller see the slot once the first is done.
        lock (_buildGate)
        {
            // A second caller that waited on _buildGate finds the first caller's section here and
            // skips a duplicate build.
            if (Peek(inputs) is { } built)
            {
                return built;
            }

            // Under _buildGate only, so Peek and Clear on _gate never wait for a build; builds for
            // different tabs still queue behind one another.
            var made = Build(inputs);
            lock (_gate)
            {
                _byTab[inputs.Kind] = (inputs, made);
            }

            return made;
        }
    }

    /// <summary>The built section when it has this key, else null.</summary>
    public IptvSection? Peek(Inputs inputs)
    {
        lock (_gate)
        {
            // Keyed on the tab, so one slot per tab: a build for new inputs replaces that tab's
            // old section.
            return _byTab.TryGetValue(inputs.Kind, out var slot) && slot.Inputs.SameAs(inputs) ? slot.Section : null;
        }
    }

    /// <summary>Builds this tab's section ahead of anyone asking for it.</summary>
    public void Warm(Inputs inputs)
    {
        if (Peek(inputs) is not null)
        {
            return;
        }

        // ONE BUILD AT A TIME. _buildGate makes the next caller see the slot
        // once that build is in, which is what Get does.
        lock (_buildGate)
        {
            if (Peek(inputs) is not null)
            {
                return;
            }

            var made = Build(inputs);
            lock (_gate)
            {
                _byTab[inputs.Kind] = (inputs, made);
            }
        }
    }

    private IptvSection Build(Inputs i)
    {
        // Counts real builds only; a memo hit never reaches here, so Builds stays flat while the
        // inputs are unchanged.
        Interlocked.Increment(ref _builds);
        return IptvArrangement.Arrange(i.Catalogue.Section(i.Kind), i.Tab, i.LocksOpen)
            .WithAll(i.AllName)
            .WithFavorites(i.Favorites, i.FavoritesName);
    }

    /// <summary>Drops every built section.</summary>
    public void Clear()
    {
        lock (_gate)
        {
            // Does not take _buildGate, so a build already under way can put its section back
            // after this returns.
            _byTab.Clear();
        }
    }

    private readonly object _gate = new();

    /// <summary>Held across the build only. See Get.</summary>
    private readonly object _buildGate = new();
    private readonly Dictionary<IptvKind, (Inputs Inputs, IptvSection Section)> _byTab = new();

    /// <summary>Everything a built ARRANGEMENT reads.</summary>
    public sealed record Inputs(
        string Account,
        IptvCatalogue Catalogue,
        IptvKind Kind,
        IptvTabArrangement Tab,
        bool LocksOpen,
        IReadOnlyList<string> Favorites,
        string AllName,
        string FavoritesName)
    {
        /// <summary>
        /// Catalogue and Tab match by reference, so a tab that is edited in place never misses; a
        /// changed arrangement must be a new object, as the With methods return.
        /// </summary>
        public bool SameAs(Inputs other) =>
            Account == other.Account
            && ReferenceEquals(Catalogue, other.Catalogue)
            && Kind == other.Kind
            && ReferenceEquals(Tab, other.Tab)
            && LocksOpen == other.LocksOpen
            && Favorites.SequenceEqual(other.Favorites)
            && AllName == other.AllName
            && FavoritesName == other.FavoritesName;
    }
}
