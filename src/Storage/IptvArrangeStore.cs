using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Renteno.Config;
using Renteno.Helpers;
using Renteno.Iptv;
using Renteno.Network;

namespace Renteno.Storage;

/// <summary>
/// The per-account, per-tab arrangement of the IPTV lists, kept the way the favourites are:
/// one small settings file per account in the data folder: no database, no vendored schema.
/// </summary>
/// <remarks>
/// <para>
/// A list says what exists; this says what the user wants of it: its order, and what is
/// hidden, with one file per account because a shared server means the same category id
/// under two accounts can be two different lists.
/// </para>
/// <para>
/// Read <b>per account</b>, not once at startup, unlike the other stores: the account in use
/// only changes at sign-in and sign-out, and Search reads the current account at query time.
/// </para>
/// </remarks>
public static class IptvArrangeStore
{
    const string LogFile = "storage.log";

    /// Raised after any change, so the IPTV page rebuilds its rows and its rail.
    public static event Action Changed;

    /// <summary>
    /// Bumped on every change. The IPTV page compares it with the copy it last rebuilt
    /// from: the rail asks <see cref="BuildRail"/> again after every save, and a rebuild
    /// that followed its first build would re-play the whole window fade for a click the
    /// user made themselves, which a change of list must keep and this must not.
    /// </summary>
    public static int Version { get; private set; }

    static string FileOf(string key) =>
        Path.Combine(AppConfig.DataDir, "iptv_arrange_" + key + ".json");

    /// <summary>The saved arrangement of one account, its four tabs together.</summary>
    public static IptvArrangementSet For(IptvAccount account)
    {
        // Each account is cached under its key after the first read; later calls never touch the
        // disk until Save, Delete or ClearLocks changes the cache.
        string key = IptvIds.AccountKey(account);
        if (Sets.TryGetValue(key, out IptvArrangementSet set))
            return set;
        set = IptvArrangementSet.FromJson(Read(FileOf(key)));
        Sets[key] = set;
        return set;
    }

    /// <summary>One tab of one account, to be arranged over that tab's list.</summary>
    public static IptvTabArrangement Tab(IptvAccount account, IptvKind kind) => For(account)[kind];

    /// <summary>
    /// Whether a lock opens, two ways at once: the session unlock while Silüet is on, and
    /// plain <b>off</b> when Silüet is off, because a hidden entry under a master switch
    /// that is off would be unreachable with nothing to reach it with. Turning Silüet off
    /// therefore opens everything for real, and turning it back on locks it all again.
    /// </summary>
    public static bool LocksOpen => !MenuLock.IsEnabled || MenuLock.SessionUnlocked;

    /// <summary>
    /// Whether the account that would be used at this moment has at least one lock saved.
    /// The settings panel asks this before offering to reveal gizli channels, and the
    /// reveal is withdrawn once the answer goes false.
    /// </summary>
    public static bool AnyLockedNow =>
        !LocksOpen && IptvStore.Account is { } account && For(account).AnyLocked;

    /// <summary>Whether the account in use has at least one lock saved, open or not.</summary>
    public static bool AnyLockConfigured =>
        IptvStore.Account is { } account && For(account).AnyLocked;

    /// <summary>
    /// One kind of one account's sections with its arrangement applied: the list everything
    /// of the IPTV page paints from. Locks follow Silüet rather than having their own
    /// switch: with Silüet on a locked entry is hidden until it is asked for, and with it
    /// off the same entry is shown: the master switch that already hides adult categories
    /// is the one that decides, so no separate menu is added for it.
    /// </summary>
    public static IptvSection Arranged(IptvCatalogue catalogue, IptvAccount account, IptvKind kind) =>
        IptvArrangement.Arrange(catalogue.Section(kind), Tab(account, kind), LocksOpen);

    /// <summary>
    /// Every kind of one account's list with its arrangement applied, leading insert
    /// included: what the search index is built over, so a renamed or re-filed category
    /// is found under its new name rather than the one the server sends.
    /// </summary>
    public static IptvCatalogue Arranged(IptvCatalogue catalogue, IptvAccount account) =>
        IptvArrangement.Arrange(catalogue, For(account), LocksOpen);

    /// <summary>
    /// One kind of one account's sections with the system menus this app reserves for
    /// itself leading it: All first, Favs second, then the arranged provider rows. What
    /// the rails, the row sources and the tune path are all built over, so a row's page,
    /// the menu and tuning all agree on which rows exist and in what order.
    /// </summary>
    public static IptvSection Full(IptvCatalogue catalogue, IptvAccount account, IptvKind kind)
    {
        var favs = IptvIds.FavoriteProviderIds(FavoritesStore.Ids, account, kind);
        return Arranged(catalogue, account, kind).WithAll(Localized.Ui.IptvAll).WithFavorites(favs, Localized.Ui.IptvFavorites);
    }

    /// <summary>
    /// Whether a favourite's page drops it: its category is filtered, or the item itself
    /// is hidden or locked. A locked entry under the Silüet master switch only: off, a
    /// favourite is shown, because the switch decides.
    /// </summary>
    /// <remarks>
    /// The hidden-channel check reads the category only as a fallback (from the item's last
    /// known sub-menu): the channel key is the stream url the id names, and a channel hidden
    /// under one category is hidden under every category, so a favourite whose category is
    /// unresolvable is still dropped by its url.
    /// </remarks>
    public static bool HidesId(string id)
    {
        IptvRef item = IptvIds.Parse(id);
        if (item is null || IptvStore.AccountForKey(item.Account) is not { } account)
            return false;
        var tab = Tab(account, item.Kind);
        // Fast exit when nothing on this tab could hide the item. Locks only count while they are
        // closed, so with LocksOpen true, a tab holding only locks hides nothing.
        if (tab.IsEmpty || tab.Hidden.Count == 0 && tab.HiddenChannels.Count == 0 &&
            (tab.Locked.Count == 0 || LocksOpen))
            return false;
        IReadOnlyCollection<string> categoryIds = null;
        // When the account has no cached catalogue, categoryIds stays null and the check falls
        // back to the snapshot's category and the item id.
        if (IptvRepository.CachedFor(account) is { } cached)
            categoryIds = CategoryIndex(cached, item.Kind).TryGetValue(item.Id, out var ids) ? ids : null;
        return IptvArrangement.HidesItem(tab, categoryIds, IptvStore.Snapshot(id)?.CategoryId, LocksOpen,
            item.Id);
    }

    /// <summary>
    /// Which categories each item is filed under on one tab, cached against the identity
    /// of the arranged catalogue so a favourite moving pages does not rebuild it: the
    /// arrangement version is already baked into that identity, because arranging makes a
    /// new catalogue on every save.
    /// </summary>
    static readonly Dictionary<IptvKind, Dictionary<string, List<string>>> Index = [];
    static IptvCatalogue _indexed;

    static Dictionary<string, List<string>> CategoryIndex(IptvCatalogue catalogue, IptvKind kind)
    {
        // A different catalogue instance means a new arrangement or list, so every per-kind index
        // built from the old one is dropped together.
        if (!ReferenceEquals(_indexed, catalogue))
        {
            Index.Clear();
            _indexed = catalogue;
        }
        if (!Index.TryGetValue(kind, out var index))
            Index[kind] = index = IptvArrangement.CategoriesById(catalogue.Section(kind));
        return index;
    }

    /// <summary>
    /// One tab of one account, changed through a callback and then saved and repainted:
    /// every control on the IPTV page funnels its changes through here, so there is one
    /// place that writes.
    /// </summary>
    public static void Update(IptvAccount account, IptvKind kind,
        Func<IptvTabArrangement, IptvTabArrangement> change)
    {
        var set = For(account);
        // The callback works on a copy, so a callback that throws leaves the cached tab untouched.
        set[kind] = change(set[kind].Copy());
        Save(account, set);
    }

    /// Moves one category (or its leading insert) a step in the section's shown order.
    public static void MoveCategory(IptvAccount account, IptvKind kind, IptvSection section,
        string id, int delta) => Update(account, kind, t =>
        {
            // The order is rebuilt from what is currently shown, not from the stored Order, so
            // categories the server added since the last save are included before the move is
            // applied.
            var ids = IptvArrangement.OrderedCategories(section, t).Select(c => c.Id).ToList();
            t.Order.Clear();
            t.Order.AddRange(IptvArrangement.Moved(ids, id, delta));
            return t;
        });

    /// Moves one channel a step (or to the very top) in the category's shown order.
    public static void MoveChannel(IptvAccount account, IptvKind kind, IptvSection section,
        string categoryId, string id, int delta, bool toTop = false) => Update(account, kind, t =>
        {
            // Distinct is needed because one item can appear more than once in a category's list,
            // and a repeated id would break the step move.
            var ids = IptvArrangement.OrderedItems(section, t, categoryId).Select(i => i.Id)
                .Distinct().ToList();
            t.Channels[categoryId] = toTop ? IptvArrangement.ToTop(ids, id) : IptvArrangement.Moved(ids, id, delta);
            return t;
        });

    public static void SetHidden(IptvAccount account, IptvKind kind, string id, bool hidden) =>
        Update(account, kind, t =>
        {
            if (hidden) t.Hidden.Add(id); else t.Hidden.Remove(id);
            return t;
        });

    /// The "all categories" check box: a mixed selection clears, a full one is cleared.
    public static void ToggleAllCategories(IptvAccount account, IptvKind kind,
        IReadOnlyCollection<string> categoryIds) =>
        Update(account, kind, t => t.WithCategoriesToggled(categoryIds));

    public static void SetChannelHidden(IptvAccount account, IptvKind kind, string categoryId,
        string id, bool hidden) =>
        Update(account, kind, t => t.WithChannelsHidden(categoryId, [id], hidden));

    /// The category editor's "all channels" check box, for one category's list.
    public static void ToggleAllChannels(IptvAccount account, IptvKind kind,
        string categoryId, IReadOnlyCollection<string> ids) =>
        Update(account, kind, t => t.WithChannelsToggled(categoryId, ids));

    /// Brings every category of the tab back, keeping that account's locks.
    public static void ResetTab(IptvAccount account, IptvKind kind) =>
        Update(account, kind, t => t.ResetKeepingLocks());

    /// Brings every channel in one category back: order and hidden flags, not locks.
    public static void ResetChannels(IptvAccount account, IptvKind kind, string categoryId) =>
        Update(account, kind, t => t.WithoutChannelOrder(categoryId));

    /// <summary>
    /// The lock is saved first and the session relocked after; reversing the order would relock
    /// before the new lock exists.
    /// </summary>
    public static void SetLocked(IptvAccount account, IptvKind kind, string id, bool locked)
    {
        Update(account, kind, t =>
        {
            if (locked) t.Locked.Add(id); else t.Locked.Remove(id);
            return t;
        });
        // locking away something visible must hide it at once, even while revealed
        if (locked)
            MenuLock.RelockSession();
    }

    /// <summary>
    /// The reset for the master switch: drops every account's locks and stops nothing else.
    /// Every file that still names one is rewritten, other tabs and all, and every file
    /// that named none is left alone: the same file every other change in
    /// this store writes, so the rule has one home.
    /// </summary>
    /// <remarks>
    /// A file that will not be read back is passed through untouched rather than dropped:
    /// this clears a flag, and even one account left holding a lock keeps the hub on, so
    /// the switch must be offered again; the unreadable file is left for its owner to see.
    /// </remarks>
    public static void ClearLocks()
    {
        try
        {
            // Only the arrangement files already on disk are visited. Sets is cleared afterwards,
            // so accounts cached in memory are re-read from those files.
            foreach (string path in Directory.EnumerateFiles(AppConfig.DataDir, "iptv_arrange_*.json"))
            {
                IptvArrangementSet set = IptvArrangementSet.FromJson(Read(path));
                // Files holding no lock are not rewritten at all.
                if (set.AnyLocked)
                    Write(path, set.WithoutLocks());
            }
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            // only this rewrite is lost, and the next attempt sees what is still locked
            FileLog.Append(LogFile, $"iptv_arrange lock clear failed: {ex.Message}");
        }
        // Cleared even after a partial failure, so every account reads back whatever actually
        // reached the disk.
        Sets.Clear();
        Raise();
    }

    static void Save(IptvAccount account, IptvArrangementSet set)
    {
        string key = IptvIds.AccountKey(account);
        // The cache is updated before writing, so a failed write still keeps the change for this
        // session.
        Sets[key] = set;
        Write(FileOf(key), set);
        Raise();
    }

    /// A removed account's file, dropped along with its cache.
    public static void Delete(IptvAccount account)
    {
        string key = IptvIds.AccountKey(account);
        Sets.Remove(key);
        try
        {
            string file = FileOf(key);
            if (File.Exists(file))
                File.Delete(file);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            FileLog.Append(LogFile, $"iptv_arrange delete failed: {ex.Message}");
        }
        // Delete bumps the version and raises Changed itself without going through Raise, so
        // IptvStore is not notified here.
        Version++;
        Changed?.Invoke();
    }

    static void Raise()
    {
        Version++;
        Changed?.Invoke();
        // the favourites model drops a favourite whose entry is now hidden, so a lock
        // set here must reach it outside the player too
        IptvStore.RaiseChanged();
    }

    static string Read(string path)
    {
        try { return File.Exists(path) ? File.ReadAllText(path) : null; }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            FileLog.Append(LogFile, $"{Path.GetFileName(path)} read failed, nothing arranged this time: {ex.Message}");
            return null;
        }
    }

    /// Saved through a temp file, the way the favourites are.
    static void Write(string path, IptvArrangementSet set)
    {
        try
        {
            // An empty set removes its file instead of writing one, so an account that is back to
            // defaults leaves no file behind.
            if (set.IsEmpty)
            {
                // nothing to keep: the file goes, so reading back hands every kind defaults
                if (File.Exists(path))
                    File.Delete(path);
                return;
            }
            // Temp-file-then-move, as in the favourites store, so a crash mid-write never leaves a
            // half-written arrangement.
            string tmp = path + ".tmp";
            File.WriteAllText(tmp, set.ToJson());
            File.Move(tmp, path, overwrite: true);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            FileLog.Append(LogFile, $"{Path.GetFileName(path)} write failed, the change lasts this session only: {ex.Message}");
        }
    }

    /// <summary>
    /// Keys are compared ordinally, so account keys differing only in case or culture stay
    /// separate.
    /// </summary>
    static readonly Dictionary<string, IptvArrangementSet> Sets = new(StringComparer.Ordinal);
}
