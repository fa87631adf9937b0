using System.Net.Http;
using System.Security.Cryptography;
using Renteno.Config;
using Renteno.Helpers;
using Renteno.Network;
using Renteno.Storage;

namespace Renteno.Iptv;

/// <summary>
/// Uploads the account list to the server, falling back to the single-account
/// endpoint when the list endpoint is not found.
/// </summary>
public static class IptvAccountUpload
{
    public const string ListPath = "/iptv/accounts";
    public const string SinglePath = "/iptv/account";

    /// <summary>The list body. <c>activeId</c> travels alongside the rows.</summary>
    public static byte[] ListBody(IptvAccountList list)
    {
        using var ms = new MemoryStream();
        using (var w = new System.Text.Json.Utf8JsonWriter(ms))
        {
            w.WriteStartObject();
            // The upload uses "activeId" where local storage writes "active"; the two formats are
            // not interchangeable.
            if (list.ActiveId != null) w.WriteString("activeId", list.ActiveId);
            w.WritePropertyName("accounts");
            w.WriteStartArray();
            foreach (var a in list.Accounts)
            {
                w.WriteStartObject();
                w.WriteString("id", IptvAccountList.Id(a));
                w.WritePropertyName("account");
                a.WriteJson(w);
                w.WriteEndObject();
            }
            w.WriteEndArray();
            w.WriteEndObject();
        }
        return ms.ToArray();
    }

    /// <summary>
    /// The single-account body: <c>{"account": {...}}</c>.
    /// </summary>
    public static byte[] SingleBody(IptvAccount account)
    {
        using var ms = new MemoryStream();
        using (var w = new System.Text.Json.Utf8JsonWriter(ms))
        {
            w.WriteStartObject();
            w.WritePropertyName("account");
            account.WriteJson(w);
            w.WriteEndObject();
        }
        return ms.ToArray();
    }

    /// <summary>
    /// Prefer the list endpoint; on 404 fall back to the single account
    /// endpoint with the active account.
    /// </summary>
    /// <param name="send">transport; returns the HTTP status (0 = could not connect).</param>
    public static async Task<IptvUploadResult> SendAsync(
        IptvAccountList list,
        Func<IptvUploadRequest, Task<int>> send)
    {
        bool empty = list.Count == 0;
        // An empty list sends DELETE so the server clears its copy; a PUT with no rows is never
        // sent.
        int status = await send(empty
            ? new IptvUploadRequest("DELETE", ListPath, null)
            : new IptvUploadRequest("PUT", ListPath, ListBody(list)));
        // Only 404 triggers the fallback; failures and a 0 from an unreachable server are returned
        // as they are.
        if (status != 404) return new IptvUploadResult(status, false);

        var active = list.Active;
        // The single endpoint holds one account, so only the active one is sent and the rest of
        // the list is not uploaded.
        status = await send(active == null
            ? new IptvUploadRequest("DELETE", SinglePath, null)
            : new IptvUploadRequest("PUT", SinglePath, SingleBody(active)));
        // The true flag marks that the fallback endpoint produced this status.
        return new IptvUploadResult(status, true);
    }

    /// <summary>
    /// Did the server take the request? A 400/500 must never read as stored.
    /// </summary>
    public static bool Stored(int status) => status >= 200 && status < 300;
}

/// <summary>
/// Keeps the app's API holding the saved accounts: after every change of the list, the list is
/// sent through <see cref="IptvAccountUpload"/> unless it is the one the API last stored.
/// </summary>
public static class IptvAccountSync
{
    const string LogFile = "storage.log";
    static readonly object Gate = new();
    static Task _last = Task.CompletedTask;

    /// <summary>
    /// Starts a push behind the caller. Pushes run one at a time in the order they were asked
    /// for, so the API ends up with the newest list.
    /// </summary>
    public static void Sync()
    {
        lock (Gate)
            _last = _last.ContinueWith(_ => PushAsync(), TaskScheduler.Default).Unwrap();
    }

    static async Task PushAsync()
    {
        var list = IptvStore.List;
        // The fingerprint is the hash of the list body, so a list the API already holds is not
        // sent again, after a relaunch too.
        var fingerprint = Convert.ToHexString(SHA256.HashData(
            list.Count == 0 ? [] : IptvAccountUpload.ListBody(list))).ToLowerInvariant();
        if (IptvStore.SyncedFingerprint == fingerprint) return;
        using var http = AppApi.Client(20);
        var result = await IptvAccountUpload.SendAsync(list, async request =>
        {
            using var message = new HttpRequestMessage(new HttpMethod(request.Method), AppConfig.AppApiUrl + request.Path);
            if (request.Body is not null)
                message.Content = new ByteArrayContent(request.Body)
                { Headers = { ContentType = new("application/json") } };
            try
            {
                using var response = await http.SendAsync(message);
                return (int)response.StatusCode;
            }
            catch (Exception ex) when (ex is HttpRequestException or TaskCanceledException or InvalidOperationException)
            {
                return 0;
            }
        });
        if (IptvAccountUpload.Stored(result.Status)) IptvStore.SyncedFingerprint = fingerprint;
        else FileLog.Append(LogFile, $"IPTV account sync not stored: {result.Status}");
    }
}
