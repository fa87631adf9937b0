using System.Collections.Concurrent;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.NetworkInformation;
using System.Security;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using Renteno.Config;
using Renteno.Helpers;
using Renteno.Referral;
using Renteno.Storage;

namespace Renteno.Network;

/// <summary>
/// Client for the Referrals API: the caller's one code, the optional PIN, entering a referrer's code, and the
/// watch signals that feed the code's progress. Every call goes to the app's own server
/// (<see cref="AppConfig.AppApiUrl"/>) with the device token issued at sign-in.
/// </summary>
public static class ReferralClient
{
    private static readonly HttpClient Http = AppApi.Client(20);

    private static readonly JsonSerializerOptions Json = new()
    {
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull
    };

    private const string Log = "referral.log";

    private static ReferralStatus? _status;
    private static DateTime _lastAttemptUtc = DateTime.MinValue;
    private static int _refreshing;

    /// <summary>Raised on the thread that refreshed, once the status changed or a refresh failed.</summary>
    public static event Action? Changed;

    /// <summary>The last good status answer from this run, or null before the first one.</summary>
    public static ReferralStatus? Status => _status;

    /// <summary>
    /// True when the last refresh could not reach the server, so a blank section can say something other
    /// than "there is no code".
    /// </summary>
    public static bool LastRefreshFailed { get; private set; }

    /// <summary>
    /// Called once shortly after sign-in: picks up the status and sends the device signals. Best-effort
    /// end to end; a failure only means this run has nothing to show.
    /// </summary>
    public static void Start()
    {
        _ = Task.Run(RefreshStatusAsync);
        _ = Task.Run(SendSignalsAsync);
    }

    /// <summary>
    /// Fetches the status for the Settings section while none is known, at most once a minute. This guards
    /// on the attempt, not the result, so a failing endpoint is not hit in a loop on each render.
    /// </summary>
    public static void EnsureStatus()
    {
        // Reads of _status and _lastAttemptUtc take no lock; a race at worst starts one extra
        // refresh, which the _refreshing flag turns away.
        if (_status is not null || DateTime.UtcNow - _lastAttemptUtc < TimeSpan.FromMinutes(1))
            return;
        _ = Task.Run(RefreshStatusAsync);
    }

    /// <summary>
    /// Loads this user's code and state, then raises <see cref="Changed"/>. A failure keeps the last
    /// snapshot and sets <see cref="LastRefreshFailed"/>.
    /// </summary>
    public static async Task<ReferralStatus?> RefreshStatusAsync()
    {
        // The flag lets one refresh run at a time; a second caller gets the current snapshot
        // instead of sending a duplicate request.
        if (Interlocked.Exchange(ref _refreshing, 1) == 1)
            return _status;
        // Stamped before the request, so a refresh that hangs or fails still holds off
        // EnsureStatus for a minute.
        _lastAttemptUtc = DateTime.UtcNow;

        try
        {
            using var req = Request(HttpMethod.Get, "/referral/status", null);
            using var res = await Http.SendAsync(req).ConfigureAwait(false);
            if (!res.IsSuccessStatusCode)
            {
                FileLog.Append(Log, $"status answered {(int)res.StatusCode}");
                return Failed();
            }
            var body = await res.Content.ReadAsStringAsync().ConfigureAwait(false);
            using var doc = JsonDocument.Parse(body);
            var root = doc.RootElement;
            string? state = null;
            DateTimeOffset? windowEndsAt = null;
            // A missing entry, or one that is not an object, leaves state and windowEndsAt null
            // rather than failing the refresh.
            if (root.TryGetProperty("entry", out var entry) && entry.ValueKind == JsonValueKind.Object)
            {
                state = Str(entry, "state");
                // An unparseable end time is dropped, not treated as a failure.
                if (Str(entry, "windowEndsAt") is { } end && DateTimeOffset.TryParse(end, out var parsed))
                    windowEndsAt = parsed;
            }
            var snapshot = new ReferralStatus(
                Str(root, "code"),
                root.TryGetProperty("hasPin", out var hasPin) && hasPin.ValueKind == JsonValueKind.True,
                state,
                windowEndsAt);
            // The snapshot is replaced only after the whole body has parsed, so a bad answer keeps
            // the previous one.
            _status = snapshot;
            LastRefreshFailed = false;
            FileLog.Append(Log, $"status: code={(snapshot.Code is null ? "none" : "yes")} pin={snapshot.HasPin} entry={state}");
            Changed?.Invoke();
            return snapshot;
        }
        catch (Exception ex) when (ex is HttpRequestException or TaskCanceledException or IOException or JsonException)
        {
            FileLog.Append(Log, $"status failed ({ex.GetType().Name})");
            return Failed();
        }
        finally
        {
            // Cleared in finally so an exception outside the caught kinds cannot leave refreshes
            // blocked for the rest of the run.
            Interlocked.Exchange(ref _refreshing, 0);
        }
    }

    /// <summary>Claims this user's one code, with an optional PIN. Returns the code, or null on failure.</summary>
    public static async Task<string?> ClaimAsync(string? pin)
    {
        var (status, body) = await SendAsync(HttpMethod.Post, "/referral/code", new { pin }).ConfigureAwait(false);
        // A 200 with an empty or non-JSON body also counts as failure.
        if (status != 200 || body is null) return null;
        var code = Str(body.Value, "code");
        FileLog.Append(Log, $"claim ok, created={body.Value.TryGetProperty("created", out var created) && created.ValueKind == JsonValueKind.True}");
        // The refresh is awaited so Status already holds the new code when the caller reads it.
        await RefreshStatusAsync().ConfigureAwait(false);
        return code;
    }

    /// <summary>Adds, changes or clears the PIN.</summary>
    public static async Task<bool> SetPinAsync(string? pin)
    {
        var (status, _) = await SendAsync(HttpMethod.Put, "/referral/pin", new { pin }).ConfigureAwait(false);
        if (status == 200) await RefreshStatusAsync().ConfigureAwait(false);
        return status == 200;
    }

    /// <summary>
    /// Enters a referrer's code. On success refreshes the status so the section reads the running entry. A
    /// refusal is returned rather than raised, so the window can say why instead of failing silently.
    /// </summary>
    public static async Task<ReferralEntryError?> EnterAsync(string code)
    {
        var (status, body) = await SendAsync(HttpMethod.Post, "/referral/enter", new { code }).ConfigureAwait(false);
        if (status == 200)
        {
            await RefreshStatusAsync().ConfigureAwait(false);
            return null;
        }
        var error = ReferralRules.ErrorFor(status, body is { } b ? Str(b, "error") : null);
        // These refusals mean the server-side entry state moved, so the shown status is refreshed
        // without blocking the reply.
        if (error is ReferralEntryError.AlreadyEntered or ReferralEntryError.WindowClosed)
            _ = Task.Run(RefreshStatusAsync);
        return error;
    }

    private static async Task SendSignalsAsync()
    {
        try
        {
            var signals = VmSignals.Collect();
            // Only string signal values feed the check; anything else in the map is ignored here
            // but still sent as hardware.
            var isVm = ReferralRules.LooksVirtual(signals.Values.OfType<string>());
            var (status, _) = await SendAsync(HttpMethod.Post, "/referral/signals", new
            {
                platform = "windows",
                isVirtualMachine = isVm,
                hardware = signals,
            }).ConfigureAwait(false);
            FileLog.Append(Log, $"signals sent ({status}), isVm={isVm}");
        }
        catch (Exception ex) when (ex is SecurityException or UnauthorizedAccessException)
        {
            FileLog.Append(Log, $"signals not collected ({ex.GetType().Name})");
        }
    }

    /// <summary>
    /// Sends a played-time beat for the title in the background; the answer is only logged.
    /// </summary>
    public static void Beat(WatchSubject subject, int seconds)
    {
        _ = Task.Run(async () =>
        {
            var (status, _) = await SendAsync(HttpMethod.Post, "/referral/watch", new
            {
                kind = subject.Kind,
                refId = subject.RefId.Length > 128 ? subject.RefId[..128] : subject.RefId,
                season = subject.Season,
                episode = subject.Episode,
                name = subject.Name is { Length: > 200 } n ? n[..200] : subject.Name,
                seconds,
            }).ConfigureAwait(false);
            FileLog.Append(Log, $"watch beat {subject.Kind}{(subject.Episode is { } e ? $" s{subject.Season}e{e}" : "")} {seconds}s -> {status}");
        });
    }

    private static HttpRequestMessage Request(HttpMethod method, string path, object? body)
    {
        var req = new HttpRequestMessage(method, AppConfig.AppApiUrl + path);
        // The in-memory token wins; stored credentials are the fallback. With neither, the request
        // goes out without Authorization.
        var token = AppApi.DeviceToken ?? SecureStorage.Shared.GetCredentials()?.DeviceToken;
        if (token is not null)
            req.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
        if (body is not null)
        {
            req.Content = new StringContent(JsonSerializer.Serialize(body, Json), Encoding.UTF8);
            // Set separately because StringContent's own content type would be text/plain.
            req.Content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
        }
        return req;
    }

    private static async Task<(int Status, JsonElement? Body)> SendAsync(HttpMethod method, string path, object? body)
    {
        try
        {
            using var req = Request(method, path, body);
            using var res = await Http.SendAsync(req).ConfigureAwait(false);
            var text = await res.Content.ReadAsStringAsync().ConfigureAwait(false);
            JsonElement? parsed = null;
            if (text.Length > 0)
            {
                // Clone is needed because the element must outlive the disposed document.
                try { using var doc = JsonDocument.Parse(text); parsed = doc.RootElement.Clone(); }
                catch (JsonException) { parsed = null; }
            }
            if (!res.IsSuccessStatusCode)
                FileLog.Append(Log, $"{method} {path} answered {(int)res.StatusCode} {(parsed is { } b ? Str(b, "error") : null)}");
            return ((int)res.StatusCode, parsed);
        }
        catch (Exception ex) when (ex is HttpRequestException or TaskCanceledException or IOException)
        {
            FileLog.Append(Log, $"{method} {path} failed ({ex.GetType().Name})");
            // Zero marks "no answer at all", distinct from any HTTP status, and every caller's 200
            // test treats it as failure.
            return (0, null);
        }
    }

    /// <summary>The snapshot as of the failure, with the failure noted so the section can say so.</summary>
    internal static ReferralStatus? Failed()
    {
        LastRefreshFailed = true;
        // Raised even when the snapshot is unchanged, so a waiting section can switch to its
        // failure text.
        Changed?.Invoke();
        return _status;
    }

    private static string? Str(JsonElement e, string name)
        => e.ValueKind == JsonValueKind.Object
           && e.TryGetProperty(name, out var v)
           && v.ValueKind == JsonValueKind.String
            ? v.GetString()
            : null;
}
