using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Renteno.Config;
using Renteno.Helpers;
using Renteno.Iptv;
using Renteno.Models;
using Renteno.Network;

namespace Renteno.Storage;

/// <summary>
/// The user's IPTV accounts and the panel's view settings. Credentials live
/// DPAPI-encrypted in the data directory as iptv_accounts.bin — every account, the
/// one in use first. The single-account iptv.bin keeps a copy of the active
/// account's credentials, and is what migrates into the list when the list file
/// first appears.
/// </summary>
public static partial class IptvStore
{
    const string LogFile = "storage.log";
    const string AccountFile = "iptv.bin";
    const string ListFile = "iptv_accounts.bin";
    const string LiveNamesFile = "iptv_live_names.txt";
    const string PanelLeftFile = "iptv_panel_left.txt";
    const string LiveFormatFile = "iptv_live_format.txt";
    const string SnapshotsFile = "iptv_snapshots.json";
    const string SyncedFile = "iptv_account_synced.txt";

    /// <summary>Raised when the accounts or the panel settings change.</summary>
    public static event Action? Changed;

    internal static void RaiseChanged() => Changed?.Invoke();

    /// <summary>The account the panel is using.</summary>
    public static IptvAccount? Account => List.Active;

    /// <summary>Every saved account, in the order the user arranged them.</summary>
    public static IReadOnlyList<IptvAccount> Accounts => List.Accounts;

    /// <summary>The saved account for an account-key, or null once it is gone.</summary>
    public static IptvAccount? AccountForKey(string? accountKey) => List.ByAccountKey(accountKey);

    /// <summary>The saved account one of its item ids belongs to, or null when it is not ours.</summary>
    public static IptvAccount? AccountOf(string? id) => IptvIds.Parse(id) is { } r ? AccountForKey(r.Account) : null;

    static readonly object FileGate = new();

    /// <summary>
    /// Empty until the first read — ReadList() needs the data directory, which
    /// may still be moved into place when this class initialises, so the files
    /// are only read once a caller asks.
    /// </summary>
    static IptvAccountList _list = IptvAccountList.Empty;
    static readonly object AccountGate = new();
    static bool _accountRead;

    /// <summary>
    /// The saved list — the account list file first, then the single-account
    /// file. Lazy: the files are only read once the first caller asks.
    /// </summary>
    internal static IptvAccountList List
    {
        get
        {
            // Fast path without the lock: once the flag reads true the list is published, and
            // Volatile pairs with the write below so _list is seen whole.
            if (Volatile.Read(in _accountRead)) return _list;
            lock (AccountGate)
            {
                // Re-checked under the lock so two first callers read the files only once.
                if (_accountRead) return _list;
                _list = ReadList();
                // The flag is set after _list is assigned, so a lock-free reader never sees true
                // with the empty placeholder.
                Volatile.Write(ref _accountRead, true);
                return _list;
            }
        }
    }

    static IptvAccountList ReadList()
    {
        // The list file first, so a good list wins; a corrupt or truncated one
        // falls back to the single-account file rather than starting empty.
        var raw = ReadProtected(ListFile);
        // FromJson returning null marks a list file that decrypted but did not parse; that case is
        // logged before the single-account fallback.
        if (raw is not null && IptvAccountList.FromJson(raw) is { } saved) return saved;
        if (raw is not null) FileLog.Append(LogFile, "iptv_accounts.bin unreadable, falling back to iptv.bin");
        var single = ReadProtected(AccountFile);
        // A missing or unreadable single-account file passes null to Migrate.
        return IptvAccountList.Migrate(single is null ? null : IptvAccount.FromJson(single));
    }

    static string? ReadProtected(string file)
    {
        try
        {
            var full = Path.Combine(AppConfig.DataDir, file);
            if (!File.Exists(full)) return null;
            var raw = File.ReadAllBytes(full);
            // CurrentUser scope ties the bytes to this Windows user; another user, or this one on
            // another machine, lands in the CryptographicException branch and reads as no file.
            var plain = ProtectedData.Unprotect(raw, null, DataProtectionScope.CurrentUser);
            return Encoding.UTF8.GetString(plain);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or System.Security.Cryptography.CryptographicException)
        {
            // Only the exception type is logged, never its message, so nothing decrypted can reach
            // the log.
            FileLog.Append(LogFile, $"{file} read failed: {ex.GetType().Name}");
            return null;
        }
    }

    static void WriteProtected(string file, string? json)
    {
        var full = Path.Combine(AppConfig.DataDir, file);
        try
        {
            // Null means the file should not exist; deleting stands in for writing an empty value.
            if (json is null)
            {
                if (File.Exists(full)) File.Delete(full);
                return;
            }
            var raw = ProtectedData.Protect(Encoding.UTF8.GetBytes(json), null, DataProtectionScope.CurrentUser);
            // Temp + move, so a crash mid-write cannot leave a half-written file.
            var tmp = full + ".tmp";
            File.WriteAllBytes(tmp, raw);
            // The overwrite move replaces the target in one step, so readers see the old bytes or
            // the new ones.
            File.Move(tmp, full, overwrite: true);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or System.Security.Cryptography.CryptographicException)
        {
            // The in-memory list has already changed by now, so the session keeps working with
            // what could not be saved.
            FileLog.Append(LogFile, $"{file} write failed, the IPTV accounts last this session only: {ex.GetType().Name}");
        }
    }

    /// <summary>A new account, saved but not activated. Returns false when the add could not complete (see CanAdd).</summary>
    public static bool AddAccount(IptvAccount account)
    {
        // CanAdd is checked on the same snapshot that Add builds on, so a rejected add never
        // commits.
        if (!List.CanAdd(account)) return false;
        Commit(List.Add(account), removed: null);
        return true;
    }

    /// <summary>Switch to the account.</summary>
    public static void Activate(IptvAccount account)
    {
        var list = List;
        var id = IptvAccountList.Id(account);
        // Re-activating the active account or one no longer in the list writes nothing and raises
        // no Changed.
        if (list.ActiveId == id || list.Find(id) is null) return;
        Commit(list.Activate(id), removed: null);
    }

    /// <summary>Rename in place.</summary>
    public static void Rename(IptvAccount account, string name) =>
        Commit(List.Rename(IptvAccountList.Id(account), name), removed: null);

    /// <summary>
    /// Remove an account and everything kept for it — the browse cache, the picked order, the startup
    /// channel, its favourites, its Continue Watching and its IPTV Library card labels.
    /// </summary>
    public static void RemoveAccount(IptvAccount account)
    {
        var list = List;
        var id = IptvAccountList.Id(account);
        var removed = list.Find(id);
        // An account already gone is a no-op, so a second remove does not clear data again.
        if (removed is null) return;
        Commit(list.Remove(id), removed);
    }

    /// <summary>
    /// The one place the account list changes and lands on disk. Persists the
    /// list and the active credentials copy, drops the browse cache when it does
    /// not belong to the now active account, raises Changed and syncs the accounts.
    /// </summary>
    static void Commit(IptvAccountList next, IptvAccount? removed)
    {
        IptvAccount? was;
        // The previous active account is read in the same lock that swaps the list, so the
        // comparison below uses the list this commit replaced.
        lock (AccountGate) { was = List.Active; _list = next; Volatile.Write(ref _accountRead, true); }
        // An empty list deletes the list file, and the next ReadList then falls back to iptv.bin,
        // which the next line deletes as well.
        WriteProtected(ListFile, next.Count == 0 ? null : next.ToJson());
        // No accounts left drops the credentials copy too.
        WriteProtected(AccountFile, next.Active?.ToJson());
        var now = next.Active;
        // Saved items are cleared before the cache check, so listeners raised below already see
        // them gone.
        if (removed is not null) ForgetAccountData(removed);
        // With no active account any cache left over is dropped.
        if (now is null) IptvRepository.Forget(false);
        else if (was is null || IptvAccountList.Id(now) != IptvAccountList.Id(was))
        {
            // A cache already held for the new account stays; otherwise the old one goes.
            var held = IptvRepository.CachedFor(now);
            if (held is null) IptvRepository.Forget(false);
        }
        // Changed fires only after both files and the cache are settled, and before the sync
        // starts.
        Changed?.Invoke();
        IptvAccountSync.Sync();
    }

    /// <summary>
    /// The parts of a browse cache that live outside it: the resolved layout, the user's picked
    /// order, the saved startup channel, the account's favourites, its Continue Watching and its
    /// IPTV Library card labels.
    /// </summary>
    static void ForgetAccountData(IptvAccount account)
    {
        IptvCatalogueStore.Delete(account);
        IptvArrangeStore.Delete(account);
        StartupChannelStore.ForgetAccount(IptvAccountList.Id(account));
        // Saved items of the removed account, found by the account key their ids carry.
        var key = IptvIds.AccountKey(account);
        // Ids that do not parse as IPTV ids are kept, so favourites outside IPTV are never
        // touched.
        FavoritesStore.RemoveWhere(id => IptvIds.Parse(id) is { } r && r.Account == key);
        // ToList takes a copy first, because WatchStore.Remove changes the collection being
        // filtered.
        foreach (var w in WatchStore.All.Where(w => IptvIds.Parse(w.ImdbId) is { } r && r.Account == key).ToList())
            WatchStore.Remove(w.ImdbId);
        // The file is rewritten only when a label of this account exists, so removing an account
        // without labels costs no write.
        if (Snapshots.Keys.Any(id => IptvIds.Parse(id) is { } r && r.Account == key))
            WriteSnapshots(_snapshots = Snapshots.Where(kv => IptvIds.Parse(kv.Key) is not { } r || r.Account != key)
                                    .ToDictionary(kv => kv.Key, kv => kv.Value, StringComparer.Ordinal));
    }

    const int MaxSnapshots = 600;

    /// <summary>Whether live channels show their names. On until turned off.</summary>
    public static bool LiveNames { get => ReadInt(LiveNamesFile, 1) != 0; set { WriteText(LiveNamesFile, value ? "1" : "0"); Changed?.Invoke(); } }

    /// <summary>Whether the panel sits on the left.</summary>
    public static bool PanelLeft { get => ReadInt(PanelLeftFile, 0) != 0; set { WriteText(PanelLeftFile, value ? "1" : "0"); Changed?.Invoke(); } }

    /// <summary>The Live card arrangement.</summary>
    public static IptvLiveFormat LiveFormat { get => IptvLiveLayout.Parse(ReadText(LiveFormatFile)); set { WriteText(LiveFormatFile, IptvLiveLayout.Word(value)); Changed?.Invoke(); } }

    /// <summary>
    /// The last fingerprint a sync pushed or pulled, so a relaunch compares
    /// against it. Null when nothing has synced yet.
    /// </summary>
    public static string? SyncedFingerprint
    {
        // A blank or whitespace-only file counts as nothing synced.
        get => ReadText(SyncedFile)?.Trim() is { Length: > 0 } s ? s : null;
        set { if (value is null) DeleteFile(SyncedFile); else WriteText(SyncedFile, value); }
    }

    // The labels the saved item pages draw from, keyed by item id.
    static Dictionary<string, IptvSnapshot>? _snapshots;

    /// <summary>The item pages' remembered labels, keyed by item id.</summary>
    public static IReadOnlyDictionary<string, IptvSnapshot> Snapshots => _snapshots ??= ReadSnapshots();

    /// <summary>The saved labels for one item id, or null if that item was never browsed.</summary>
    public static IptvSnapshot? Snapshot(string id) => Snapshots.TryGetValue(id, out var s) ? s : null;

    /// <summary>
    /// Remember an item's displayed label. Already there with the same label means
    /// nothing is written, so a long browse session costs one write per distinct item.
    /// </summary>
    public static void Remember(IptvAccount account, IptvItem item)
    {
        var id = IptvIds.Of(account, item);
        var snapshot = IptvSnapshot.Of(item);
        // Relies on IptvSnapshot equality comparing by value; a changed label for a known id goes
        // through and is rewritten.
        if (Snapshots.TryGetValue(id, out var known) && known == snapshot) return;
        // The newest goes first, so capping at 600 sheds the least-recent browse.
        // An item in use gets bumped to the front each browse, so it stays.
        var map = new Dictionary<string, IptvSnapshot>(StringComparer.Ordinal) { [id] = snapshot };
        foreach (var (k, v) in Snapshots)
        {
            // The new id already fills one slot, so at most 599 older labels follow it and the
            // 600th oldest falls away.
            if (map.Count >= MaxSnapshots) break;
            // The old entry for this id is skipped so it survives only at the front.
            if (k != id) map[k] = v;
        }
        // A new map is swapped in instead of changing the old one, so callers holding Snapshots
        // keep a stable view.
        _snapshots = map;
        WriteSnapshots(map);
    }

    static Dictionary<string, IptvSnapshot> ReadSnapshots()
    {
        var result = new Dictionary<string, IptvSnapshot>(StringComparer.Ordinal);
        var raw = ReadText(SnapshotsFile);
        if (string.IsNullOrWhiteSpace(raw)) return result;
        try
        {
            using var doc = JsonDocument.Parse(raw);
            // Any root other than an array reads as no labels rather than as an error.
            if (doc.RootElement.ValueKind != JsonValueKind.Array) return result;
            foreach (var el in doc.RootElement.EnumerateArray())
            {
                if (el.ValueKind != JsonValueKind.Object) continue;
                var key = Str(el, "k");
                if (key is null) continue;
                var r = IptvIds.Parse(key);
                // Keys that are not IPTV ids are dropped on read, so the file sheds them at its
                // next write.
                if (r is null) continue;
                // A missing name falls back to the item id, and a missing category to the empty
                // string, since both are always written.
                result[key] = new IptvSnapshot(r.Kind, r.Id, Str(el, "n") ?? r.Id,
                    Str(el, "i"), Str(el, "c") ?? "", Str(el, "x"), Str(el, "r"), Str(el, "y"));
            }
        }
        catch (JsonException ex)
        {
            // Only a JSON error is caught here; the file itself is read through ReadText.
            FileLog.Append(LogFile, $"{SnapshotsFile} unreadable, IPTV Library cards start empty: {ex.Message}");
        }
        return result;
    }

    // A string property, or null when it is missing, empty or the text "null".
    static string? Str(JsonElement el, string key) =>
        el.TryGetProperty(key, out var v) && v.ValueKind == JsonValueKind.String
            && v.GetString() is { Length: > 0 } s && s != "null" ? s : null;

    static void WriteSnapshots(Dictionary<string, IptvSnapshot> map)
    {
        using var ms = new MemoryStream();
        using (var w = new Utf8JsonWriter(ms))
        {
            w.WriteStartArray();
            foreach (var (key, s) in map)
            {
                w.WriteStartObject();
                w.WriteString("k", key);
                w.WriteString("n", s.Name);
                w.WriteString("c", s.CategoryId);
                // Null optional fields are left out rather than written as JSON null, which Str
                // would read back as missing in any case.
                if (s.Icon is not null) w.WriteString("i", s.Icon);
                if (s.Ext is not null) w.WriteString("x", s.Ext);
                if (s.Rating is not null) w.WriteString("r", s.Rating);
                if (s.Year is not null) w.WriteString("y", s.Year);
                w.WriteEndObject();
            }
            w.WriteEndArray();
        }
        WriteText(SnapshotsFile, Encoding.UTF8.GetString(ms.ToArray()));
    }

    /// <summary>
    /// Whitespace around the number is trimmed; an unparseable or missing file gives the fallback.
    /// </summary>
    static int ReadInt(string file, int fallback) =>
        int.TryParse(ReadText(file)?.Trim(), out var v) ? v : fallback;
}
