using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using Renteno.Config;
using Renteno.Helpers;
using Renteno.Iptv;
using Renteno.Models;
using Renteno.Network;

namespace Renteno.Storage;

/// <summary>Menu items to hide behind one four-digit PIN, and the salted hash
/// of that PIN. Two files: nav_locked.txt holds the locked items, short_lock.json holds the
/// PIN hash. Shorts shipped the property first; the set became whatever the
/// list file names. Named for its first job.
///
/// What this is and is not. It puts a four-digit PIN between a child and a
/// page, and the list file does not even exist until somebody locks
/// something, so an adult who never asks for it never sees it. It is not
/// encryption. Anyone who can write to the data folder can delete the files.
/// It stops a child glancing at the screen, it does not hold against somebody
/// at your keyboard, and nothing here tries to claim otherwise.</summary>
public static class MenuLock
{
    /// <summary>
    /// Four digits give ten thousand PINs; the throttle is what keeps trying them all slow.
    /// </summary>
    public const int PinLength = 4;
    private const string LogFile = "storage.log";

    public static event Action? Changed;

    /// <summary>
    /// All three paths are fixed when the class first loads, so AppConfig.DataDir has to be settled
    /// before any member here is touched.
    /// </summary>
    private static readonly string PinPath = Path.Combine(AppConfig.DataDir, "short_lock.json");
    private static readonly string ListPath = Path.Combine(AppConfig.DataDir, "nav_locked.txt");
    private static readonly PinThrottle Throttle = new(Path.Combine(AppConfig.DataDir, "pin_throttle.txt"));

    private sealed class Stored
    {
        [System.Text.Json.Serialization.JsonPropertyName("salt")]
        public string Salt { get; set; } = "";
        [System.Text.Json.Serialization.JsonPropertyName("hash")]
        public string Hash { get; set; } = "";
    }

    /// <summary>How many seconds are left of the delay a wrong guess left on
    /// the PIN. Zero when it can be tried.</summary>
    public static int PinWaitSeconds => Throttle.RemainingSeconds(DateTime.UtcNow);

    /// <summary>A PIN is set (short_lock.json), independently of which items
    /// are chosen (nav_locked.txt).</summary>
    public static bool IsEnabled => LoadPin() is not null;

    /// <summary>The chosen items. Nothing until a PIN exists, because a lock
    /// with no PIN behind it would hide a page nobody can open.</summary>
    public static IReadOnlyCollection<NavDestination> LockedItems => IsEnabled ? Locked : Array.Empty<NavDestination>();

    /// <summary>
    /// Null means the list file has not been read yet; once set, only the mutators below replace
    /// it, so the file is read at most once per run unless the read fails.
    /// </summary>
    private static HashSet<NavDestination>? _locked;
    /// <summary>
    /// Lasts for the process only and starts false, so every launch opens with the lock up.
    /// </summary>
    private static bool _unlocked;

    /// <summary>Whether <paramref name="d"/> is one of the chosen items. Says
    /// nothing about whether the lock is up: the settings page always names
    /// what is chosen. Callers that are for the child ask
    /// <see cref="IsLocked"/>.</summary>
    public static bool IsLockedItem(NavDestination d) => IsEnabled && Locked.Contains(d);

    /// <summary>Whether a child is shut out of <paramref name="d"/>: one of the
    /// chosen items and the lock is up. This is the answer every gate asks.</summary>
    public static bool IsLocked(NavDestination d) => !_unlocked && IsLockedItem(d);

    /// <summary>Whether the PIN has been given this session; the settings
    /// page reads this to tell the parent the lock is open.</summary>
    public static bool SessionUnlocked => _unlocked;

    /// <summary>A PIN is set, one or more of those items is chosen and the
    /// lock is up, which is the whole of the gate promise.</summary>
    public static bool AnyLocked => !_unlocked && IsEnabled && Locked.Count > 0;

    /// <summary>What kind of content an id names, by the same rule the cards
    /// use to decide where it belongs.</summary>
    public static LockedContent Classify(string? id)
        => FavoritesStore.IsAnimeId(id) ? LockedContent.Anime
        : FavoritesStore.IsShortId(id) ? LockedContent.Short
        : IptvIds.IsIptvId(id) ? LockedContent.Iptv
        : Music.MusicRules.IsMusicId(id) ? LockedContent.Music
        : LockedContent.Catalogue;

    /// <summary>Whether the main window's cards must leave out what an id
    /// names: its IPTV hiding switch is on, which a PIN does not decide, or a
    /// PIN with a lock up on every page that shows it.</summary>
    public static bool Hides(string? id, bool? isSeries = null)
    {
        // The IPTV hiding switch is checked before the PIN, so it hides a channel even when no PIN
        // exists or the lock is open.
        if (IptvIds.IsIptvId(id) && IptvArrangeStore.HidesId(id))
            return true;

        // Returning early here also skips the cache lookup below whenever nothing is locked.
        if (!AnyLocked)
            return false;

        LockedContent content = Classify(id);
        // The cache is asked when the caller does not know whether a
        // catalogue title is a series. A title never loaded answers from the id.
        if (content == LockedContent.Catalogue && isSeries is null)
            isSeries = ContentCache.Peek([id!]).FirstOrDefault()?.IsSeries;
        // A catalogue title still of unknown kind answers to both Movies and Series, so it hides
        // only when both are locked.
        return MenuLockRules.Hides(MenuLockRules.Owners(content, isSeries), IsLocked);
    }

    /// <summary>Whether an item the ribbon already holds is hidden, classified
    /// by the item's own flags rather than by its id alone.</summary>
    public static bool Hides(ContentItem item)
    {
        if (IptvIds.IsIptvId(item.ImdbId) && IptvArrangeStore.HidesId(item.ImdbId))
            return true;

        if (!AnyLocked)
            return false;

        // Music has no flag of its own, so a music item is known by its id, as Classify does.
        LockedContent content = item.IsAnime ? LockedContent.Anime
            : item.IsShort ? LockedContent.Short
            : IptvIds.IsIptvId(item.ImdbId) ? LockedContent.Iptv
            : Music.MusicRules.IsMusicId(item.ImdbId) ? LockedContent.Music
            : LockedContent.Catalogue;
        return MenuLockRules.Hides(MenuLockRules.Owners(content, item.IsSeries), IsLocked);
    }

    /// <summary>
    /// Only ASCII 0 to 9 counts, so full-width or other Unicode digits are refused even though
    /// char.IsDigit would accept them.
    /// </summary>
    public static bool IsWellFormed(string pin) => pin.Length == PinLength && pin.All(c => c is >= '0' and <= '9');

    /// <summary>That the PIN is the one chosen. No lock state changes: the
    /// caller decides what a verified PIN unlocks. False when no PIN is set.
    /// A wrong guess moves the waiting delay instead of simply failing, and
    /// while it is running this does not compare at all.</summary>
    public static bool Verify(string pin)
    {
        // A malformed PIN returns here before the throttle is consulted, so it neither waits nor
        // counts as a wrong guess.
        if (!IsWellFormed(pin) || LoadPin() is not { } s)
            return false;

        // While the delay runs, even the right PIN is refused, and the refusal does not extend the
        // delay.
        if (PinWaitSeconds > 0)
            return false;

        try
        {
            byte[] salt = Convert.FromBase64String(s.Salt);
            byte[] hash = Convert.FromBase64String(s.Hash);
            // Fixed-time comparison, so how long the check takes does not reveal how many leading
            // bytes matched.
            bool ok = CryptographicOperations.FixedTimeEquals(HashOf(salt, pin), hash);
            // Only a real comparison touches the throttle: a right PIN clears it and a wrong one
            // lengthens the wait.
            if (ok) Throttle.Clear();
            else Throttle.NoteWrong(DateTime.UtcNow);

            // A PIN given is now something the caller acts on, so it answers
            // for the grace period rather than the one attempt that reached it.
            if (ok) EditorPinGrace.Current.Remember();
            return ok;
        }
        catch (FormatException ex)
        {
            // A stored salt or hash that is not valid Base64 leaves every PIN failing until the
            // lock is set again, and no guess is counted.
            FileLog.Append(LogFile, $"short_lock hash unreadable, no PIN can match: {ex.Message}");
            return false;
        }
    }

    /// <summary>Opens the lock for this session once the PIN checks out.</summary>
    public static bool Unlock(string pin)
    {
        // Verify already remembers the grace period, so an Unlock also lets the next few prompts
        // through.
        if (!Verify(pin)) return false;
        UnlockCore();
        return true;
    }

    private static void UnlockCore()
    {
        _unlocked = true;
        Changed?.Invoke();
    }

    /// <summary>Whether this unlock may go ahead on the PIN remembered instead of
    /// one typed: the grace period has not run out and a PIN exists. The caller
    /// checks this first and shows the prompt only when it is false.</summary>
    public static bool UnlockGranted()
    {
        // IsEnabled is checked as well, because a grace left over from a removed PIN must not open
        // anything.
        if (!EditorPinGrace.Current.Grants || !IsEnabled) return false;
        UnlockCore();
        return true;
    }

    /// <summary>Whether one item is taken off the list on the remembered PIN
    /// rather than one typed.</summary>
    public static bool UnlockItemGranted(NavDestination item)
    {
        if (!EditorPinGrace.Current.Grants || !IsEnabled) return false;
        UnlockItemCore(item);
        return true;
    }

    /// <summary>Whether the lock is removed on the remembered PIN rather than
    /// one typed.</summary>
    public static bool RemoveGranted()
        => EditorPinGrace.Current.Grants && IsEnabled && RemoveCore();

    /// <summary>Whether the remembered PIN stands in for a typed one right now.</summary>
    public static bool VerifyGranted() => EditorPinGrace.Current.Grants && IsEnabled;

    /// <summary>Replaces the PIN while a lock exists, keeping the chosen items.</summary>
    public static bool ChangePin(string pin)
    {
        if (!IsEnabled)
            return false;

        // Rewrites the current list so the file matches the cached set before the new PIN lands
        // beside it.
        WriteList(Locked);
        // If the PIN write fails, the old PIN stays valid and nothing else has changed.
        if (!WritePin(pin))
            return false;

        // A new PIN is a new slate: the old one's wrong guesses should not
        // stand in front of the new one.
        Throttle.Clear();

        // Ends any open session, so the new PIN is needed again except where the grace just
        // remembered lets it through.
        _unlocked = false;
        EditorPinGrace.Current.Remember();
        Changed?.Invoke();
        return true;
    }

    /// <summary>Sets the PIN and locks one item with it. Locking or unlocking
    /// another page afterwards needs this PIN.</summary>
    public static bool SetPinAndLock(string pin, NavDestination item)
    {
        // Only an unlockable item or a malformed PIN is refused here; an existing PIN is
        // overwritten, and the list is replaced with just this item.
        if (!MenuLockRules.IsLockable(item) || !IsWellFormed(pin))
            return false;

        // The list is written before the PIN, so once the PIN file exists it never stands beside a
        // missing list, which would read as Shorts locked.
        HashSet<NavDestination> list = [item];
        WriteList(list);
        if (!WritePin(pin))
            return false;

        Throttle.Clear();
        _locked = list;
        _unlocked = false;
        EditorPinGrace.Current.Remember();
        Changed?.Invoke();
        return true;
    }

    /// <summary>Sets the PIN with nothing chosen yet. Refused once a PIN
    /// exists, because setting it again through here would reopen every
    /// lock it answers for.</summary>
    public static bool SetPin(string pin)
    {
        if (!IsWellFormed(pin) || IsEnabled)
            return false;

        // An empty file is written rather than none, so that Read does not take the missing list
        // for an old install and lock Shorts.
        WriteList([]);
        if (!WritePin(pin))
            return false;

        Throttle.Clear();
        _locked = [];
        _unlocked = false;
        EditorPinGrace.Current.Remember();
        Changed?.Invoke();
        return true;
    }

    /// <summary>Locks one page on the existing PIN, with no PIN prompt: the
    /// PIN is asked for later only to unlock.</summary>
    public static bool LockItem(NavDestination item)
    {
        if (!IsEnabled || !MenuLockRules.IsLockable(item))
            return false;

        // A copy rather than an in-place add, so any reader still holding the old set never sees
        // it change.
        HashSet<NavDestination> list = new(Locked) { item };
        _locked = list;
        WriteList(list);
        // Locking a page closes an open session, so the new lock takes effect immediately instead
        // of at the next relock.
        _unlocked = false;
        Changed?.Invoke();
        return true;
    }

    public static bool UnlockItem(NavDestination item, string pin)
    {
        if (!Verify(pin)) return false;
        UnlockItemCore(item);
        return true;
    }

    /// <summary>Takes one item off the list, in the shared cache and in the
    /// list file, leaving the other locks as they are. Whether a PIN is asked
    /// for is the caller's.</summary>
    private static void UnlockItemCore(NavDestination item)
    {
        // Removing an item that is not on the list still rewrites the file and raises Changed.
        HashSet<NavDestination> left = new(Locked);
        left.Remove(item);
        _locked = left;
        WriteList(left);
        Changed?.Invoke();
    }

    /// <summary>Removes the whole lock (list and PIN) after checking the
    /// current PIN.</summary>
    public static bool Remove(string currentPin)
        => Verify(currentPin) && RemoveCore();

    /// <summary>Removes the list and the PIN, and clears the IPTV page's
    /// locks with them.</summary>
    private static bool RemoveCore()
    {
        // An empty file and an absent one both read as "nothing locked".
        WriteList([]);
        // A failure to delete the PIN file returns false, but the list has already been emptied,
        // so the PIN stays with nothing behind it.
        try
        {
            // The delete that matters: while short_lock.json is present the lock is on
            File.Delete(PinPath);
        }
        catch (Exception ex)
        {
            FileLog.Append(LogFile, $"short_lock delete failed, the PIN stays (nothing is locked): {ex.Message}");
            _locked = [];
            Changed?.Invoke();
            return false;
        }
        // Caches "no PIN" directly, so LoadPin does not read the disk again for a file that was
        // just deleted.
        _stored = null;
        _pinLoaded = true;
        _locked = [];
        _unlocked = false;
        Throttle.Clear();
        EditorPinGrace.Current.ForgetPin();
        // The IPTV page's own locks go only when the whole lock is removed; taking one item off
        // the list leaves them in place.
        IptvArrangeStore.ClearLocks();
        Changed?.Invoke();
        return true;
    }

    /// <summary>The ordinary way back to hidden. Clears the PIN grace too, so
    /// the remembered PIN does not keep standing in for the prompt once the
    /// lock has been put back up.</summary>
    public static void Relock()
    {
        EditorPinGrace.Current.ForgetPin();
        // The grace period is forgotten even when the lock was already up.
        if (!_unlocked)
            return;

        _unlocked = false;
        // Changed is raised only if locking again hides something, either from the list or from
        // IPTV's own locks.
        if (IsEnabled && (Locked.Count > 0 || IptvArrangeStore.AnyLockConfigured))
            Changed?.Invoke();
    }

    /// <summary>The lock going back up without forgetting the remembered PIN.</summary>
    public static void RelockSession()
    {
        if (!_unlocked)
            return;

        _unlocked = false;
        Changed?.Invoke();
    }

    /// <summary>The chosen items, read once and then kept: the gates ask this on
    /// every card and every page. A read that failed answers all-locked and is
    /// not cached, so it is tried again next time.</summary>
    private static HashSet<NavDestination> Locked
    {
        get
        {
            if (_locked is not null)
                return _locked;

            (HashSet<NavDestination> read, bool cached) = ReadList();
            // A failed read comes back all-locked and uncached, so the next read retries the file
            // instead of keeping every page shut for the rest of the session.
            if (cached)
                _locked = read;
            return read;
        }
    }

    private static (HashSet<NavDestination> Read, bool Cached) ReadList()
    {
        try
        {
            string? text = File.Exists(ListPath) ? File.ReadAllText(ListPath) : null;
            // Whether a PIN exists decides what a missing list means; see MenuLockRules.Read.
            return (MenuLockRules.Read(LoadPin() is not null, text), true);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            // Every lockable item reads as locked while this stays unreadable:
            // that is the safe side of a read error.
            FileLog.Append(LogFile, $"nav_locked.txt read failed, every item reads as locked this time: {ex.Message}");
            // Every lockable item, but IsLocked still asks IsEnabled first, so with no PIN nothing
            // is shut out.
            return ([.. MenuLockRules.Lockable], false);
        }
    }

    /// <summary>The file write, kept apart from <see cref="_locked"/>, which
    /// the callers set themselves.</summary>
    private static void WriteList(IEnumerable<NavDestination> locked)
    {
        try
        {
            // Through a temp file so a crash mid-write never leaves a half list
            string tmp = ListPath + ".tmp";
            File.WriteAllText(tmp, MenuLockRules.Write(locked));
            // The move replaces the whole file at once; a failure leaves the old list on disk and
            // the in-memory set already changed.
            File.Move(tmp, ListPath, overwrite: true);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            FileLog.Append(LogFile, $"nav_locked.txt write failed, the change lasts this session only: {ex.Message}");
        }
    }

    private static bool WritePin(string pin)
    {
        if (!IsWellFormed(pin))
            return false;

        // A fresh salt on every write, so the same PIN stored twice gives two different hashes.
        byte[] salt = RandomNumberGenerator.GetBytes(16);
        Stored s = new()
        {
            Salt = Convert.ToBase64String(salt),
            Hash = Convert.ToBase64String(HashOf(salt, pin)),
        };

        try
        {
            string tmp = PinPath + ".tmp";
            // The temp file and move give the same all-or-nothing replace as the list file.
            File.WriteAllText(tmp, System.Text.Json.JsonSerializer.Serialize(s));
            File.Move(tmp, PinPath, overwrite: true);
        }
        catch (Exception ex)
        {
            FileLog.Append(LogFile, $"short_lock write failed, the PIN is unchanged: {ex.Message}");
            return false;
        }

        // The cache is updated only after the file is in place, so a failed write leaves the old
        // PIN in force for this session too.
        _stored = s;
        _pinLoaded = true;
        return true;
    }

    /// <summary>Salted SHA-256 of the PIN, so a table of unsalted hashes is
    /// not the answer.</summary>
    private static byte[] HashOf(byte[] salt, string pin)
    {
        // Salt bytes come first, then the PIN's UTF-8 bytes; a 16-byte salt with "1234" hashes 20
        // bytes.
        byte[] pinBytes = System.Text.Encoding.UTF8.GetBytes(pin);
        byte[] data = new byte[salt.Length + pinBytes.Length];
        Buffer.BlockCopy(salt, 0, data, 0, salt.Length);
        Buffer.BlockCopy(pinBytes, 0, data, salt.Length, pinBytes.Length);
        return SHA256.HashData(data);
    }

    private static Stored? _stored;
    private static bool _pinLoaded;
    private static Stored? LoadPin()
    {
        if (_pinLoaded)
            return _stored;
        try
        {
            if (!File.Exists(PinPath))
            {
                _stored = null;
                _pinLoaded = true;
                return null;
            }

            string raw = File.ReadAllText(PinPath);
            try
            {
                Stored? s = System.Text.Json.JsonSerializer.Deserialize<Stored>(raw);
                // A record with an empty salt or hash is treated as no PIN, the same as a missing
                // file.
                _stored = s is { Salt.Length: > 0, Hash.Length: > 0 } ? s : null;
            }
            catch (System.Text.Json.JsonException ex)
            {
                // Same rule as an absent file: a PIN that cannot be read is no PIN.
                FileLog.Append(LogFile, $"short_lock unreadable, treated as no lock: {ex.Message}");
                _stored = null;
            }
            _pinLoaded = true;
            return _stored;
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            // Reads as "no lock" while unreadable; the next read tries again.
            FileLog.Append(LogFile, $"short_lock read failed, treated as no lock this time: {ex.Message}");
            // The cache flag is left unset here, so a transient read error is retried instead of
            // leaving the lock off for the session.
            return null;
        }
    }
}

/// <summary>The part of the lock that is not about files, so it can be
/// checked without a disk in it.</summary>
public static class MenuLockRules
{
    /// <summary>What can be locked, in menu order. This order is also the
    /// order the list file is written in.</summary>
    public static readonly IReadOnlyList<NavDestination> Lockable =
    [
        NavDestination.Search,
        NavDestination.Movies,
        NavDestination.Series,
        NavDestination.Anime,
        NavDestination.Short,
        NavDestination.Music,
        NavDestination.Iptv,
    ];

    public static bool IsLockable(NavDestination d) => Lockable.Contains(d);

    /// <summary>Which locked items answer whether a card earns its place, by
    /// what the item is rather than the menu it was opened through. Anime,
    /// Shorts, IPTV and Music answer to their own page; a catalogue title
    /// answers to Series or Movies, and to both when it is not known which.</summary>
    public static IReadOnlyList<NavDestination> Owners(LockedContent content, bool? isSeries) => content switch
    {
        LockedContent.Anime => [NavDestination.Anime],
        LockedContent.Short => [NavDestination.Short],
        LockedContent.Iptv => [NavDestination.Iptv],
        LockedContent.Music => [NavDestination.Music],
        _ => isSeries is null ? [NavDestination.Movies, NavDestination.Series]
            : isSeries.Value ? [NavDestination.Series]
            : [NavDestination.Movies],
    };

    /// <summary>Whether an item wearing those owners is left out of the
    /// ribbon, favourites and search while its lock is up. Every owner locked,
    /// not any: a title Movies or Series still answers for stays visible.</summary>
    public static bool Hides(IReadOnlyList<NavDestination> owners, Func<NavDestination, bool> isLocked)
        => owners.Count > 0 && owners.All(isLocked);

    /// <summary>What the stored list reads as. No stored list at all means an
    /// install from before the generic list existed, which was Shorts gated
    /// and nothing else; a list that came back empty behind a PIN really is
    /// empty. Names that do not resolve are left out.</summary>
    public static HashSet<NavDestination> Read(bool pinSet, string? storedList)
    {
        // A missing list with a PIN present reads as Shorts locked, so an install that only ever
        // gated Shorts keeps that gate.
        if (storedList is null)
            return pinSet ? [NavDestination.Short] : [];

        HashSet<NavDestination> locked = [];
        // Empty entries and whitespace are dropped; "short,,music " reads as two names.
        foreach (string name in storedList.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            if (NavIds.FromId(name) is { } d && IsLockable(d))
                locked.Add(d);
        return locked;
    }

    /// <summary>Order comes from <see cref="Lockable"/>, so the file reads the
    /// same whatever order the items were chosen in.</summary>
    public static string Write(IEnumerable<NavDestination> locked)
    {
        HashSet<NavDestination> set = [.. locked];
        // Anything not in Lockable is dropped on write, as on read.
        return string.Join(",", Lockable.Where(set.Contains).Select(NavIds.IdOf));
    }
}
