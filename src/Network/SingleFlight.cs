using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Renteno.Network;

/// <summary>
/// Coalesces concurrent calls with the same key onto one in-flight task. The entry
/// is removed once the task completes, so the next call starts a fresh one.
/// </summary>
public sealed class SingleFlight<TKey, TResult> where TKey : notnull
{
    private readonly ConcurrentDictionary<TKey, Lazy<Task<TResult>>> _flights = new();

    public Task<TResult> Run(TKey key, Func<Task<TResult>> start)
    {
        // The Lazy is built before GetOrAdd, so a losing caller never runs start; only the
        // winner's factory executes.
        var mine = new Lazy<Task<TResult>>(start);
        var existing = _flights.GetOrAdd(key, mine);
        if (!ReferenceEquals(existing, mine))
            return existing.Value; // another caller won the race

        Task<TResult> task;
        try { task = mine.Value; }
        catch
        {
            // Removes only this caller's entry, so a failed synchronous start lets the next call
            // retry instead of rethrowing forever.
            _flights.TryRemove(new KeyValuePair<TKey, Lazy<Task<TResult>>>(key, mine));
            throw;
        }
        // Removal runs on any completion, faulted or cancelled included, so the next call after
        // that starts a fresh task.
        _ = task.ContinueWith(
            _ => _flights.TryRemove(new KeyValuePair<TKey, Lazy<Task<TResult>>>(key, mine)),
            CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
        return task;
    }

    public bool IsRunning(TKey key) => _flights.ContainsKey(key);
    public void Clear() => _flights.Clear();
}
