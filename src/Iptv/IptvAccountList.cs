namespace Renteno.Iptv;

/// <summary>
/// The subscription accounts and which one is active. Immutable: every change
/// returns a new list.
/// </summary>
public sealed class IptvAccountList
{
    public static readonly IptvAccountList Empty = new(Array.Empty<IptvAccount>(), null);

    /// <summary>At most ten accounts.</summary>
    public const int MaxAccounts = 10;

    public IReadOnlyList<IptvAccount> Accounts { get; }
    public string? ActiveId { get; }

    private IptvAccountList(IReadOnlyList<IptvAccount> accounts, string? activeId)
    {
        Accounts = accounts;
        // An active id that matches no account is dropped, so a list that is not empty always has
        // an active account, by default the first.
        string? active = accounts.Any(a => Id(a) == activeId) ? activeId : null;
        ActiveId = accounts.Count > 0 ? active ?? Id(accounts[0])
                                      : null;
    }

    public static string Id(IptvAccount account) => IptvIds.CatalogueKey(account);

    /// <summary>
    /// Null only when the list is empty, since the constructor guarantees ActiveId names a present
    /// account otherwise.
    /// </summary>
    public IptvAccount? Active => Accounts.FirstOrDefault(a => Id(a) == ActiveId);
    public int Count => Accounts.Count;
    public IptvAccount? Find(string id) => Accounts.FirstOrDefault(a => Id(a) == id);

    /// <summary>
    /// The account whose <see cref="IptvIds.AccountKey"/> matches, or null.
    /// </summary>
    public IptvAccount? ByAccountKey(string accountKey) =>
        Accounts.FirstOrDefault(a => IptvIds.AccountKey(a) == accountKey);

    public bool IsFull => Accounts.Count >= MaxAccounts;

    /// <summary>
    /// An existing id may always be replaced; a new one needs a free slot.
    /// </summary>
    public bool CanAdd(IptvAccount account) => Find(Id(account)) != null || !IsFull;

    /// <summary>Build the list an upgraded client starts from: one account, active.</summary>
    public static IptvAccountList Migrate(IptvAccount? single) =>
        single != null ? new IptvAccountList(new[] { single }, Id(single)) : Empty;

    /// <summary>
    /// Add or replace by id, keeping order. A replacement keeps the stored
    /// nickname when the incoming account does not carry one.
    /// </summary>
    public IptvAccountList Add(IptvAccount account)
    {
        // A full list quietly returns itself unchanged; callers check CanAdd to tell the user why.
        if (!CanAdd(account)) return this;
        string id = Id(account);
        var list = Accounts.ToList();
        int i = list.FindIndex(a => Id(a) == id);
        if (i < 0) list.Add(account);
        else list[i] = account with { Name = account.Name ?? list[i].Name };
        return new IptvAccountList(list, id);
    }

    /// <summary>Remove by id; the active pick falls back to the first account.</summary>
    public IptvAccountList Remove(string id)
    {
        var list = Accounts.Where(a => Id(a) != id).ToList();
        // An unknown id returns the same instance, so reference equality shows that nothing
        // changed.
        if (list.Count == Accounts.Count) return this;
        // Passing null lets the constructor fall back to the first remaining account.
        return new IptvAccountList(list, ActiveId == id ? null : ActiveId);
    }

    public IptvAccountList Activate(string id) =>
        Find(id) != null ? new IptvAccountList(Accounts, id) : this;

    /// <summary>
    /// Sets the nickname of an account. Blank or whitespace clears the label.
    /// </summary>
    public IptvAccountList Rename(string id, string? name)
    {
        // The label is trimmed here, but length and uniqueness are not checked;
        // IptvAccountName.Check does that.
        string? label = string.IsNullOrWhiteSpace(name) ? null : name!.Trim();
        return new IptvAccountList(
            Accounts.Select(a => Id(a) != id ? a : a with { Name = label }).ToList(),
            ActiveId);
    }

    public string ToJson()
    {
        using var ms = new MemoryStream();
        using (var w = new System.Text.Json.Utf8JsonWriter(ms))
        {
            w.WriteStartObject();
            if (ActiveId != null) w.WriteString("active", ActiveId);
            w.WritePropertyName("accounts");
            w.WriteStartArray();
            foreach (var a in Accounts) a.WriteJson(w);
            w.WriteEndArray();
            w.WriteEndObject();
        }
        return System.Text.Encoding.UTF8.GetString(ms.ToArray());
    }

    public static IptvAccountList? FromJson(string raw)
    {
        try
        {
            using var doc = System.Text.Json.JsonDocument.Parse(raw);
            var root = doc.RootElement;
            if (root.ValueKind != System.Text.Json.JsonValueKind.Object ||
                !root.TryGetProperty("accounts", out var accounts) ||
                accounts.ValueKind != System.Text.Json.JsonValueKind.Array) return null;
            var list = new List<IptvAccount>();
            foreach (var el in accounts.EnumerateArray())
            {
                var a = IptvAccount.FromJson(el);
                // A later duplicate of an id is dropped, so the first occurrence in the stored
                // list wins.
                if (a != null && list.All(x => Id(x) != Id(a))) list.Add(a);
            }
            // A missing or non-string active value becomes the first account through the
            // constructor.
            string? active = root.TryGetProperty("active", out var act) && act.ValueKind == System.Text.Json.JsonValueKind.String
                ? act.GetString() : null;
            return new IptvAccountList(list, active);
        }
        catch (System.Text.Json.JsonException) { return null; }
    }
}
