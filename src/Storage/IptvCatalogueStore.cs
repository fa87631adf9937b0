using Renteno.Helpers;
using Renteno.Iptv;

namespace Renteno.Storage;

/// <summary>
/// A provider's whole catalogue parked on disk, one file per provider, so a cold start serves the last good set while the
/// provider is asked again behind it.
/// </summary>
public static class IptvCatalogueStore
{
    const string LogFile = "iptv.log", Prefix = "iptv_catalogue_", Suffix = ".bin";
    static readonly object FileGate = new();

    static string PathFor(string key) => System.IO.Path.Combine(Renteno.Config.AppConfig.CacheDir, Prefix + key + Suffix);

    /// <summary>The catalogue this provider last carried and when, or none when nothing usable is here.</summary>
    public static (IptvCatalogue Catalogue, long LoadedAtMs)? Read(IptvAccount account)
    {
        string key = IptvIds.CatalogueKey(account), file = PathFor(key);
        // One lock serialises every read, write and delete in this class, so a reader never sees a
        // file that a store or cleanup is still touching.
        lock (FileGate)
        {
            if (!System.IO.File.Exists(file))
                return null;
            try
            {
                using var fs = new System.IO.FileStream(file, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read, 65536, System.IO.FileOptions.SequentialScan);
                using var br = new System.IO.BinaryReader(fs, System.Text.Encoding.UTF8);
                var header = IptvCatalogueFile.ReadHeader(br);
                // not this app's format at all, or one that belongs to somebody else: fetch rather than serve it, and let the
                // store that comes later replace it
                if (header is null || header.Key != key)
                {
                    FileLog.Append(LogFile, "stored catalogue is another format, asking the provider");
                    DeleteQuietly(file);
                    return null;
                }
                IptvCatalogue catalogue;
                if (header.Protected)
                {
                    // The sealed body is length-prefixed because its size is only known once it is
                    // sealed. A negative or short count means a torn file, and that ends in the
                    // catch below.
                    int n = br.ReadInt32();
                    if (n < 0) throw new System.IO.InvalidDataException("length");
                    var sealedBody = br.ReadBytes(n);
                    if (sealedBody.Length != n) throw new System.IO.EndOfStreamException();
                    // Unsealing works only for the same user that sealed the file. Another user's
                    // file throws CryptographicException, which is handled as unreadable.
                    byte[] openBody = System.Security.Cryptography.ProtectedData.Unprotect(sealedBody, null, System.Security.Cryptography.DataProtectionScope.CurrentUser);
                    using var mem = new System.IO.BinaryReader(new System.IO.MemoryStream(openBody, writable: false), System.Text.Encoding.UTF8);
                    catalogue = IptvCatalogueFile.ReadBody(mem);
                }
                else
                    catalogue = IptvCatalogueFile.ReadBody(br);
                // nothing to show is the same as nothing: ask the provider rather than paint an empty catalogue
                return catalogue.IsEmpty ? null : (catalogue, header.LoadedAtMs);
            }
            catch (Exception ex) when (ex is System.IO.IOException or UnauthorizedAccessException or System.IO.InvalidDataException
                                          or FormatException or System.Security.Cryptography.CryptographicException or ArgumentException)
            {
                // a torn or foreign file, not a provider refusal: fetch rather than serve it, and let the good store that comes later replace it
                FileLog.Append(LogFile, "stored catalogue unreadable, asking the provider: " + ex.GetType().Name);
                // A file that fails to read is removed, so the next cold start does not trip on it
                // again.
                DeleteQuietly(file);
                return null;
            }
        }
    }

    /// <summary>When the provider's set was last carried, read from the header alone, and only when the header's key is this account's.</summary>
    public static long? LoadedAt(IptvAccount account)
    {
        string key = IptvIds.CatalogueKey(account), file = PathFor(key);
        lock (FileGate)
        {
            if (!System.IO.File.Exists(file))
                return null;
            try
            {
                // Only the header is read here, so a small buffer and no body parsing are enough.
                using var fs = new System.IO.FileStream(file, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read, 512);
                using var br = new System.IO.BinaryReader(fs, System.Text.Encoding.UTF8);
                var header = IptvCatalogueFile.ReadHeader(br);
                // A foreign header is reported as no time but left in place. Only Read removes it.
                return header is not null && header.Key == key ? header.LoadedAtMs : null;
            }
            catch (Exception ex) when (ex is System.IO.IOException or UnauthorizedAccessException or FormatException)
            {
                FileLog.Append(LogFile, "stored catalogue header unreadable: " + ex.GetType().Name);
                return null;
            }
        }
    }

    /// <summary>
    /// Park a provider's catalogue. <paramref name="stillWanted"/> is checked under the same lock the removal takes, so a provider
    /// removed while a store is in flight does not get its file back.
    /// </summary>
    public static void Write(IptvAccount account, IptvCatalogue catalogue, long loadedAtMs, Func<bool> stillWanted)
    {
        string key = IptvIds.CatalogueKey(account), file = PathFor(key), tmp = file + ".tmp";
        lock (FileGate)
        {
            // The check has to run inside the lock: a Delete that ran first has already removed
            // the file, and storing now would bring it back.
            if (!stillWanted())
                return;
            try
            {
                // a catalogue that carries addresses is sealed to the current user, one without them is not
                bool protect = IptvCatalogueFile.CarriesAddresses(catalogue);
                // FileMode.Create truncates a tmp file left over from an earlier failed write.
                using (var fs = new System.IO.FileStream(tmp, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None, 65536))
                using (var bw = new System.IO.BinaryWriter(fs, System.Text.Encoding.UTF8))
                {
                    IptvCatalogueFile.WriteHeader(bw, new(key, loadedAtMs, protect));
                    if (protect)
                    {
                        using var mem = new System.IO.MemoryStream();
                        // leaveOpen keeps mem readable after the writer is disposed, and disposing
                        // the writer flushes the body before ToArray.
                        using (var mw = new System.IO.BinaryWriter(mem, System.Text.Encoding.UTF8, leaveOpen: true))
                            IptvCatalogueFile.WriteBody(mw, catalogue);
                        byte[] sealedBody = System.Security.Cryptography.ProtectedData.Protect(mem.ToArray(), null, System.Security.Cryptography.DataProtectionScope.CurrentUser);
                        // The length goes before the sealed bytes so Read can take exactly that
                        // many bytes back.
                        bw.Write(sealedBody.Length);
                        bw.Write(sealedBody);
                    }
                    else
                        IptvCatalogueFile.WriteBody(bw, catalogue);
                }
                // whole before the world sees it: a torn file would otherwise be the last good set for this provider
                System.IO.File.Move(tmp, file, overwrite: true);
                // Cleanup runs only after a successful store. Files of providers no longer listed
                // are removed, and the file just written is always kept even if its account has
                // already left the list.
                DeleteOthers(KeptPaths(file));
            }
            catch (Exception ex) when (ex is System.IO.IOException or UnauthorizedAccessException or System.Security.Cryptography.CryptographicException)
            { FileLog.Append(LogFile, "stored catalogue write failed: " + ex.GetType().Name); DeleteQuietly(tmp); }
        }
    }

    /// <summary>Everything any provider parked.</summary>
    public static void DeleteAll()
    {
        lock (FileGate)
            DeleteOthers(null);
    }

    /// <summary>The one a removed provider parked, under its own lock.</summary>
    public static void Delete(IptvAccount account)
    {
        lock (FileGate)
            DeleteQuietly(PathFor(IptvIds.CatalogueKey(account)));
    }

    /// <summary>The file just written plus one per provider in the list at that moment, under the lock the removal takes too.</summary>
    static System.Collections.Generic.HashSet<string> KeptPaths(string written)
    {
        // The set ignores case to match how paths compare on Windows, so a key differing only in
        // case is not deleted as a stranger.
        var keep = new System.Collections.Generic.HashSet<string>(System.StringComparer.OrdinalIgnoreCase) { written };
        foreach (var a in IptvStore.Accounts)
            keep.Add(PathFor(IptvIds.CatalogueKey(a)));
        return keep;
    }

    static void DeleteOthers(System.Collections.Generic.IReadOnlySet<string>? keep)
    {
        System.Collections.Generic.IEnumerable<string> files;
        // The pattern is the prefix alone, so any file starting with it is removed, including a
        // leftover tmp file.
        try { files = System.IO.Directory.GetFiles(Renteno.Config.AppConfig.CacheDir, Prefix + "*"); }
        catch (Exception ex) when (ex is System.IO.IOException or UnauthorizedAccessException)
        { FileLog.Append(LogFile, "stored catalogue cleanup failed: " + ex.GetType().Name); return; }
        foreach (string f in files)
            if (keep is null || !keep.Contains(f))
                DeleteQuietly(f);
    }

    static void DeleteQuietly(string path)
    {
        // A missing file is not an error, and a failed delete is logged and never thrown.
        try { if (System.IO.File.Exists(path)) System.IO.File.Delete(path); }
        catch (Exception ex) when (ex is System.IO.IOException or UnauthorizedAccessException)
        { FileLog.Append(LogFile, "stored catalogue delete failed: " + ex.GetType().Name); }
    }
}
