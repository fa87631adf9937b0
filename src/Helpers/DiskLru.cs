using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Renteno.Helpers;

/// <summary>
/// One cache folder with a byte budget, read through an in-memory index so the hot path
/// (repeated artwork on a busy page) never touches the disk. Files age by last write, and a
/// read rewrites that time: a read means the entry is wanted again, so it earns its place back
/// and the budget eviction stops it falling out mid-session. The index is built on first use
/// and kept current by writes and removals; evictions trim to 90% so a stream of new entries
/// cannot make every write pay for a full listing. Eviction is best effort, a file locked by a
/// reader or gone already is skipped, never an error.
/// </summary>
public sealed class DiskLru
{
    private readonly string _dir;
    /// <summary>
    /// The budget and per-entry cap are in bytes; an entry over the cap is never cached.
    /// </summary>
    private readonly long _budget, _maxEntry;
    private readonly object _gate = new();
    /// <summary>
    /// Null until the first locked access builds it from the folder listing; keys are file names,
    /// not caller keys.
    /// </summary>
    private Dictionary<string, (long Size, DateTime Used)>? _index;
    private long _total;

    public DiskLru(string dir, long budgetBytes, long maxEntryBytes)
    {
        _dir = dir;
        _budget = budgetBytes;
        _maxEntry = maxEntryBytes;
    }

    /// <summary>
    /// Bytes currently on disk, read off the index, which writes, removals and evictions keep
    /// current.
    /// </summary>
    public long TotalBytes
    {
        get { lock (_gate) { EnsureIndex(); return _total; } }
    }

    public byte[]? TryRead(string key)
    {
        var name = FileName(key);
        var path = Path.Combine(_dir, name);
        try
        {
            // The read runs outside the lock; a missing file throws and gives null, a cache miss.
            var bytes = File.ReadAllBytes(path);
            var now = DateTime.UtcNow;
            lock (_gate)
            {
                EnsureIndex();
                if (_index!.TryGetValue(name, out var e)) _index[name] = (e.Size, now);
            }
            // Persists the recency to disk so a later index rebuild orders this entry as recently
            // used. An entry evicted since the read only loses that stamp; the bytes read stay a hit.
            try { File.SetLastWriteTimeUtc(path, now); } catch (IOException) { }   // the next index build reads this
            return bytes;
        }
        catch (Exception) { return null; }
    }

    public void Write(string key, byte[] bytes)
    {
        if (bytes.Length == 0 || bytes.Length > _maxEntry) return;
        var name = FileName(key);
        var path = Path.Combine(_dir, name);
        // A unique temp name per writer, a shared one lets two concurrent writes of the same
        // key interleave into a corrupt file before the swap.
        var temp = path + "." + Guid.NewGuid().ToString("N") + ".tmp";
        try
        {
            // Built before writing, so the listing below cannot count this entry's temp file or
            // double-count the new file.
            lock (_gate) EnsureIndex();
            Directory.CreateDirectory(_dir);
            File.WriteAllBytes(temp, bytes);
            lock (_gate)
            {
                // Move and index update share the lock so _total always matches the files swapped
                // in.
                File.Move(temp, path, overwrite: true);
                if (_index!.TryGetValue(name, out var old)) _total -= old.Size;
                _index[name] = (bytes.Length, DateTime.UtcNow);
                _total += bytes.Length;
                // Trims to 90%, for example a 100 MB budget evicts down to 90 MB.
                if (_total > _budget) EvictTo(_budget * 9 / 10);
            }
        }
        catch (Exception) { TryDelete(temp); }
    }

    /// <summary>Drop one cached entry, looked up by the same key Write takes. A miss is a no-op.</summary>
    public void Remove(string key)
    {
        var name = FileName(key);
        lock (_gate)
        {
            EnsureIndex();
            if (_index!.Remove(name, out var old)) _total -= old.Size;
            TryDelete(Path.Combine(_dir, name));
        }
    }

    // Lock held.
    private void EvictTo(long target)
    {
        var index = _index!;
        // Oldest first; ToList snapshots the order because entries are removed while iterating.
        foreach (var (name, e) in index.OrderBy(e => e.Value.Used).ToList())
        {
            // May evict the entry just written if it is the oldest, though a fresh write is
            // normally the newest.
            if (_total <= target) return;
            index.Remove(name);
            _total -= e.Size;
            TryDelete(Path.Combine(_dir, name));
        }
    }

    // Lock held.
    private void EnsureIndex()
    {
        if (_index is not null) return;
        _index = new Dictionary<string, (long, DateTime)>(StringComparer.Ordinal);
        _total = 0;
        try
        {
            if (!Directory.Exists(_dir)) return;
            foreach (var f in new DirectoryInfo(_dir).EnumerateFiles())
            {
                // Leftover temp files from writes that failed or were interrupted are deleted,
                // never indexed.
                if (f.Name.EndsWith(".tmp", StringComparison.Ordinal)) { TryDelete(f.FullName); continue; }
                _index[f.Name] = (f.Length, f.LastWriteTimeUtc);
                _total += f.Length;
            }
            if (_total > _budget) EvictTo(_budget * 9 / 10);
        }
        catch (Exception) { /* the scan is best effort */ }
    }

    private static void TryDelete(string path)
    {
        try { File.Delete(path); } catch (Exception) { }
    }

    public static string FileName(string key) =>
        Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(key)), 0, 16).ToLowerInvariant() + ".bin";
}
