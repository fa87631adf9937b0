using Renteno.Models;

namespace Renteno.Storage;

/// <summary>The stored <see cref="WatchProgress"/> entries, kept in <see cref="SecureStorage"/>.
/// Writes raise <see cref="Changed"/> so consumers need not poll.</summary>
public static class WatchStore
{
    private static SecureStorage Storage => SecureStorage.Shared;
    /// <summary>
    /// Lazy cache of Fractions, rebuilt from storage on next read after any write.
    /// </summary>
    private static Dictionary<string, double>? _byId;

    public static event Action? Changed;

    /// <summary>Watched fraction (0..1) per imdbId — a sparse map, absent meaning unwatched.</summary>
    public static IReadOnlyDictionary<string, double> Fractions =>
        _byId ??= Storage.WatchProgressList.ToDictionary(w => w.ImdbId, w => w.Fraction);

    public static double FractionFor(string imdbId) => Fractions.TryGetValue(imdbId, out var f) ? f : 0;

    /// <summary>Every tracked title.</summary>
    public static List<WatchProgress> All => Storage.WatchProgressList;

    public static void Put(WatchProgress entry) { Storage.PutWatchProgress(entry); Invalidate(); }
    public static void Remove(string imdbId) { Storage.RemoveWatchProgress(imdbId); Invalidate(); }

    private static void Invalidate()
    {
        // Cleared before Changed fires so handlers reading Fractions see the new state.
        _byId = null;
        Changed?.Invoke();
    }
}
