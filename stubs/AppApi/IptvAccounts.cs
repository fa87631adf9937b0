// The IPTV account routes of the app API stand-in (see AppApiServer.cs): each device token (none
// counts as one user too) keeps the account list it last uploaded, or the single account the older
// endpoint takes, in memory. A body that is not the shape the client sends is refused with 400.
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Renteno.Stubs.AppApi;

public sealed partial class AppApiServer
{
    private readonly Dictionary<string, JsonElement> _iptvLists = new();
    private readonly Dictionary<string, JsonElement> _iptvSingles = new();

    /// <summary>The list the holder of <paramref name="token"/> uploaded last (activeId and accounts), or null.</summary>
    public JsonElement? IptvAccountList(string token = "")
    {
        lock (_iptvLists) return _iptvLists.TryGetValue(token, out var list) ? list : null;
    }

    private static string TokenOf(HttpRequest request) =>
        request.Headers.Authorization.ToString() is { Length: > 7 } h && h.StartsWith("Bearer ") ? h[7..] : "";

    static partial void MapIptvAccounts(WebApplication app)
    {
        app.MapPut("/iptv/accounts", async (AppApiServer s, HttpRequest request) =>
        {
            var body = await Body(request);
            // Every row must carry an id and an account object.
            if (body is not { ValueKind: JsonValueKind.Object } b || !b.TryGetProperty("accounts", out var rows)
                || rows.ValueKind != JsonValueKind.Array
                || rows.EnumerateArray().Any(r => r.ValueKind != JsonValueKind.Object
                    || !r.TryGetProperty("id", out var id) || id.ValueKind != JsonValueKind.String
                    || !r.TryGetProperty("account", out var a) || a.ValueKind != JsonValueKind.Object))
                return Results.BadRequest();
            lock (s._iptvLists) s._iptvLists[TokenOf(request)] = b;
            return Results.Ok();
        });
        app.MapDelete("/iptv/accounts", (AppApiServer s, HttpRequest request) =>
        {
            lock (s._iptvLists) s._iptvLists.Remove(TokenOf(request));
            return Results.Ok();
        });
        app.MapPut("/iptv/account", async (AppApiServer s, HttpRequest request) =>
        {
            var body = await Body(request);
            if (body is not { ValueKind: JsonValueKind.Object } b || !b.TryGetProperty("account", out var a) || a.ValueKind != JsonValueKind.Object)
                return Results.BadRequest();
            lock (s._iptvLists) s._iptvSingles[TokenOf(request)] = a;
            return Results.Ok();
        });
        app.MapDelete("/iptv/account", (AppApiServer s, HttpRequest request) =>
        {
            lock (s._iptvLists) s._iptvSingles.Remove(TokenOf(request));
            return Results.Ok();
        });
    }

    /// <summary>The request's JSON, or null when it is not JSON.</summary>
    private static async Task<JsonElement?> Body(HttpRequest request)
    {
        try
        {
            using var doc = await JsonDocument.ParseAsync(request.Body);
            return doc.RootElement.Clone();
        }
        catch (JsonException) { return null; }
    }
}
