using System.Text.Json;

namespace Renteno.Iptv;

/// <summary>
/// One IPTV source the user added: an Xtream Codes login, an M3U address or a local M3U file.
/// Records, so two accounts with the same fields are equal and <c>with</c> copies one.
/// </summary>
public abstract record IptvAccount
{
    /// <summary>The user's nickname, or null when none was given.</summary>
    public string? Name { get; init; }

    /// <summary>The nickname, or a label made from the source when there is none.</summary>
    public string DisplayName => Name ?? SourceLabel;

    /// <summary>What the account is called when it has no nickname.</summary>
    protected abstract string SourceLabel { get; }

    /// <summary>The stored form: one object with a <c>type</c> and the source's fields.</summary>
    public abstract void WriteJson(Utf8JsonWriter w);

    public string ToJson()
    {
        using var ms = new MemoryStream();
        using (var w = new Utf8JsonWriter(ms)) WriteJson(w);
        return System.Text.Encoding.UTF8.GetString(ms.ToArray());
    }

    /// <summary>The account a stored object describes, or null when it is not one.</summary>
    public static IptvAccount? FromJson(JsonElement el)
    {
        if (el.ValueKind != JsonValueKind.Object) return null;
        string? name = Str(el, "name");
        IptvAccount? account = Str(el, "type") switch
        {
            "xtream" when Str(el, "server") is { } s && Str(el, "username") is { } u && Str(el, "password") is { } p
                => new XtreamAccount(s, u, p, Str(el, "m3u")),
            "m3u" when Str(el, "url") is { } url => new M3uAccount(url),
            "m3u_file" when Str(el, "file") is { } f && Str(el, "content") is { } c => new M3uFileAccount(name, f, c),
            _ => null,
        };
        return account is null ? null : account with { Name = name };
    }

    public static IptvAccount? FromJson(string json)
    {
        try
        {
            using var doc = JsonDocument.Parse(json);
            return FromJson(doc.RootElement);
        }
        catch (JsonException) { return null; }
    }

    /// <summary>
    /// An Xtream account from the form's three fields, or null when one is blank. A server typed
    /// without a scheme gets http://, and a trailing slash is dropped, since paths are appended to it.
    /// </summary>
    public static IptvAccount? XtreamFromInput(string server, string user, string password)
    {
        server = (server ?? "").Trim().TrimEnd('/');
        user = (user ?? "").Trim();
        if (server.Length == 0 || user.Length == 0 || string.IsNullOrEmpty(password)) return null;
        if (!server.Contains("://", StringComparison.Ordinal)) server = "http://" + server;
        return new XtreamAccount(server, user, password);
    }

    /// <summary>An M3U account from the typed address, or null when it is blank.</summary>
    public static IptvAccount? M3uFromInput(string url)
    {
        url = (url ?? "").Trim();
        if (url.Length == 0) return null;
        if (!url.Contains("://", StringComparison.Ordinal)) url = "http://" + url;
        return new M3uAccount(url);
    }

    /// <summary>The host of an address, or the address itself when it does not parse.</summary>
    protected static string Host(string url) =>
        Uri.TryCreate(url, UriKind.Absolute, out var uri) && uri.Host.Length > 0 ? uri.Host : url;

    /// <summary>Writes the fields every account shares.</summary>
    protected void WriteHead(Utf8JsonWriter w, string type)
    {
        w.WriteStartObject();
        w.WriteString("type", type);
        if (Name is not null) w.WriteString("name", Name);
    }

    static string? Str(JsonElement el, string key) =>
        el.TryGetProperty(key, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null;
}

/// <summary>An Xtream Codes login; <see cref="M3u"/> is a playlist address tried when the API fails.</summary>
public sealed record XtreamAccount(string Server, string Username, string Password, string? M3u = null) : IptvAccount
{
    protected override string SourceLabel => Username + "@" + Host(Server);

    public override void WriteJson(Utf8JsonWriter w)
    {
        WriteHead(w, "xtream");
        w.WriteString("server", Server);
        w.WriteString("username", Username);
        w.WriteString("password", Password);
        if (M3u is not null) w.WriteString("m3u", M3u);
        w.WriteEndObject();
    }
}

/// <summary>A playlist fetched from an address.</summary>
public sealed record M3uAccount(string Url) : IptvAccount
{
    protected override string SourceLabel => Host(Url);

    public override void WriteJson(Utf8JsonWriter w)
    {
        WriteHead(w, "m3u");
        w.WriteString("url", Url);
        w.WriteEndObject();
    }
}

/// <summary>A playlist the user picked from disk: its file name and the text it held.</summary>
public sealed record M3uFileAccount : IptvAccount
{
    public string File { get; init; }
    public string Content { get; init; }

    public M3uFileAccount(string? name, string file, string content)
    {
        Name = name;
        File = file;
        Content = content;
    }

    protected override string SourceLabel => File;

    public override void WriteJson(Utf8JsonWriter w)
    {
        WriteHead(w, "m3u_file");
        w.WriteString("file", File);
        w.WriteString("content", Content);
        w.WriteEndObject();
    }
}
