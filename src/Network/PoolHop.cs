using System.Runtime.CompilerServices;

namespace Renteno.Network;

/// <summary>
/// Awaitable that moves a continuation off the calling thread onto the thread pool.
/// <para/>
/// It changes *which* thread executes the continuation; it doesn't reserve the pool, and it is not a
/// substitute for non-blocking I/O.
/// <para/>
/// <b>Skips the queue when it is already safe on the pool</b> (<see cref="IsCompleted"/>): a wasted
/// hop is a context switch for no benefit. A captured synchronization context or task scheduler
/// keeps the hop.
/// </summary>
public readonly struct PoolHop : INotifyCompletion
{
    /// <summary>
    /// The struct holds no state, so the default value is the whole awaiter.
    /// </summary>
    public static PoolHop Now => default;
    public PoolHop GetAwaiter() => this;

    /// <summary>
    /// Safe to run in place: already on a pool thread with no synchronization context and the default
    /// task scheduler, which is where this hop would have put it.
    /// </summary>
    public bool IsCompleted =>
        SynchronizationContext.Current == null
        && ReferenceEquals(TaskScheduler.Current, TaskScheduler.Default)
        && Thread.CurrentThread.IsThreadPoolThread;
    /// <summary>
    /// preferLocal false queues to the global queue rather than the current thread's local one.
    /// </summary>
    public void OnCompleted(Action continuation) => ThreadPool.QueueUserWorkItem(static c => c(), continuation, preferLocal: false);
    // Returns immediately without yielding — the continuation already runs on whatever ThreadPool
    // thread QueueUserWorkItem chose.
    public void GetResult() { }
}
