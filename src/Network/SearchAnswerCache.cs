namespace Renteno.Network;

/// <summary>
/// A short-lived, bounded cache of lookup answers keyed by query. Entries expire after the TTL, and the
/// oldest entry is dropped once the cache is full.
/// </summary>
public sealed class SearchAnswerCache<T>
{
    private readonly TimeSpan _ttl;
    private readonly int _maxEntries;
    private readonly Func<DateTime> _now;
    private readonly object _gate = new();
    /// <summary>
    /// Keys in _entries and _order must stay identical; every removal touches both.
    /// </summary>
    private readonly Dictionary<string, (List<T> Items, DateTime Stored)> _entries = new();
    private readonly LinkedList<string> _order = new();

    public SearchAnswerCache(TimeSpan? ttl = null, int maxEntries = 64, Func<DateTime>? now = null)
    {
        _ttl = ttl ?? TimeSpan.FromMinutes(5);
        _maxEntries = maxEntries;
        _now = now ?? (() => DateTime.UtcNow);
    }

    /// <summary>A copy of the stored answer, or null when absent or stale.</summary>
    public List<T>? Get(string key)
    {
        lock (_gate)
        {
            if (!_entries.TryGetValue(key, out var hit))
                return null;
            // Age equal to the TTL already counts as stale; a stale hit is evicted on read.
            if (_now() - hit.Stored >= _ttl)
            {
                _entries.Remove(key);
                _order.Remove(key);
                return null;
            }
            // A copy, so callers mutating the list cannot change the cached answer.
            return new List<T>(hit.Items);
        }
    }

    public void Put(string key, List<T> value)
    {
        lock (_gate)
        {
            // Re-putting a key moves it to newest, so eviction follows last write, not first
            // insert; reads do not reorder.
            _order.Remove(key);
            _order.AddLast(key);
            _entries[key] = (new List<T>(value), _now());
            // With maxEntries zero or negative the loop empties the cache, including the entry
            // just stored.
            while (_order.Count > _maxEntries)
            {
                var oldest = _order.First!.Value;
                _order.RemoveFirst();
                _entries.Remove(oldest);
            }
        }
    }

    /// <summary>
    /// The stored answer or the fetched one. A null fetch result is never stored, so a failure retries on
    /// the next lookup.
    /// </summary>
    public async Task<List<T>?> GetOrFetchAsync(string key, Func<Task<List<T>?>> fetch)
    {
        if (Get(key) is { } hit)
            return hit;
        // The fetch runs outside the lock, so concurrent misses on one key may each fetch; the
        // last Put wins.
        var answer = await fetch().ConfigureAwait(false);
        if (answer is not null)
            Put(key, answer);
        return answer;
    }
}
