// The referral routes of the app API stand-in (see AppApiServer.cs): each device token (none counts
// as one user too) is one user with at most one code and PIN, one entry of someone else's code within
// a window after it was first seen, the hardware it reported, and the seconds it watched per title.
// Refusals carry the error words the client's ReferralRules.ErrorFor reads.
using System.Net;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace Renteno.Stubs.AppApi;

public sealed partial class AppApiServer
{
    /// <summary>How long after a user is first seen a referrer's code can still be entered.</summary>
    public static readonly TimeSpan EntryWindow = TimeSpan.FromDays(7);

    /// <summary>Failed entries (unknown or malformed codes) a user gets before being turned away.</summary>
    private const int MaxFailedEntries = 5;

    private sealed class ReferralUser
    {
        public required string Token { get; init; }
        public required DateTimeOffset FirstSeen { get; init; }
        public string? Code { get; set; }
        public string? Pin { get; set; }
        public string? EnteredCode { get; set; }
        public string? Hardware { get; set; }
        public bool? IsVirtualMachine { get; set; }
        public int FailedEntries { get; set; }
        public Dictionary<(string Kind, string RefId, int? Season, int? Episode), int> Watched { get; } = new();
    }

    private sealed record CodeBody(string? Pin);
    private sealed record EnterBody(string? Code);
    private sealed record SignalsBody(string? Platform, bool IsVirtualMachine, Dictionary<string, JsonElement>? Hardware);
    private sealed record WatchBody(string? Kind, string? RefId, int? Season, int? Episode, string? Name, int Seconds);

    private readonly object _referralGate = new();
    private readonly Dictionary<string, ReferralUser> _referralUsers = new();
    private readonly Dictionary<string, string> _codeOwners = new();
    private readonly HashSet<(string Code, string Ip)> _codeIps = new();

    /// <summary>The seconds the holder of <paramref name="token"/> watched of one title, summed over its beats.</summary>
    public int WatchedSeconds(string token, string kind, string refId, int? season = null, int? episode = null)
    {
        lock (_referralGate)
            return _referralUsers.TryGetValue(token, out var user)
                   && user.Watched.TryGetValue((kind, refId, season, episode), out var seconds) ? seconds : 0;
    }

    private static void MapReferral(WebApplication app)
    {
        var referral = app.MapGroup("/referral");
        referral.MapGet("/status", (HttpContext http, AppApiServer s) => s.Referral(http, s.StatusOf));
        referral.MapPost("/code", (HttpContext http, AppApiServer s, CodeBody body) => s.Referral(http, u => s.Claim(u, body.Pin)));
        referral.MapPut("/pin", (HttpContext http, AppApiServer s, CodeBody body) => s.Referral(http, u => s.SetPin(u, body.Pin)));
        referral.MapPost("/enter", (HttpContext http, AppApiServer s, EnterBody body) => s.Referral(http, u => s.Enter(u, body.Code, http)));
        referral.MapPost("/signals", (HttpContext http, AppApiServer s, SignalsBody body) => s.Referral(http, u => Signals(u, body)));
        referral.MapPost("/watch", (HttpContext http, AppApiServer s, WatchBody body) => s.Referral(http, u => Watch(u, body)));
    }

    /// <summary>Finds (or first meets) the user behind the bearer token, or the one with none, and runs one
    /// call for it under the lock.</summary>
    private IResult Referral(HttpContext http, Func<ReferralUser, IResult> call)
    {
        var token = TokenOf(http.Request);
        lock (_referralGate)
        {
            if (!_referralUsers.TryGetValue(token, out var user))
                _referralUsers[token] = user = new ReferralUser { Token = token, FirstSeen = DateTimeOffset.UtcNow };
            return call(user);
        }
    }

    private IResult StatusOf(ReferralUser user) => Results.Json(new
    {
        code = user.Code,
        hasPin = user.Pin is not null,
        entry = new
        {
            state = user.EnteredCode is not null ? "entered" : DateTimeOffset.UtcNow > user.FirstSeen + EntryWindow ? "closed" : "open",
            windowEndsAt = (user.FirstSeen + EntryWindow).ToString("O"),
        },
    });

    private IResult Claim(ReferralUser user, string? pin)
    {
        if (user.Code is not null) return Results.Json(new { code = user.Code, created = false });
        if (pin is not null && !IsDigits(pin, 4)) return Refuse(400, "invalid_pin");
        string code;
        do code = Random.Shared.Next(0, 1_000_000).ToString("D6");
        while (_codeOwners.ContainsKey(code));
        _codeOwners[code] = user.Token;
        user.Code = code;
        user.Pin = pin;
        return Results.Json(new { code, created = true });
    }

    private IResult SetPin(ReferralUser user, string? pin)
    {
        if (user.Code is null) return Refuse(404, "no_code");
        if (pin is not null && !IsDigits(pin, 4)) return Refuse(400, "invalid_pin");
        user.Pin = pin;
        return Results.Json(new { hasPin = pin is not null });
    }

    private IResult Enter(ReferralUser user, string? code, HttpContext http)
    {
        if (user.FailedEntries >= MaxFailedEntries) return Refuse(429, "too_many_attempts");
        if (user.EnteredCode is not null) return Refuse(409, "already_entered");
        if (DateTimeOffset.UtcNow > user.FirstSeen + EntryWindow) return Refuse(403, "window_closed");
        if (code is null || !IsDigits(code, 6) || !_codeOwners.TryGetValue(code, out var owner))
        {
            user.FailedEntries++;
            return code is not null && IsDigits(code, 6) ? Refuse(404, "not_found") : Refuse(400, "invalid_format");
        }
        if (owner == user.Token) return Refuse(409, "own_code");
        if (user.Hardware is not null
            && _referralUsers.Values.Any(u => u != user && u.EnteredCode is not null && u.Hardware == user.Hardware))
            return Refuse(409, "device_already_referred");
        var ip = (http.Connection.RemoteIpAddress ?? IPAddress.None).ToString();
        if (!_codeIps.Add((code, ip))) return Refuse(409, "ip_already_used");
        user.EnteredCode = code;
        return Results.Json(new { state = "entered" });
    }

    private static IResult Signals(ReferralUser user, SignalsBody body)
    {
        user.Hardware = string.Join("\n", (body.Hardware ?? new()).OrderBy(p => p.Key, StringComparer.Ordinal)
            .Select(p => $"{p.Key}={p.Value.GetRawText()}"));
        user.IsVirtualMachine = body.IsVirtualMachine;
        return Results.Json(new { received = true });
    }

    private static IResult Watch(ReferralUser user, WatchBody body)
    {
        if (string.IsNullOrEmpty(body.Kind) || string.IsNullOrEmpty(body.RefId) || body.Seconds <= 0)
            return Refuse(400, "invalid_beat");
        var key = (body.Kind, body.RefId, body.Season, body.Episode);
        user.Watched[key] = user.Watched.GetValueOrDefault(key) + body.Seconds;
        return Results.Json(new { seconds = user.Watched[key] });
    }

    private static bool IsDigits(string text, int length) => text.Length == length && text.All(char.IsAsciiDigit);

    private static IResult Refuse(int status, string error) => Results.Json(new { error }, statusCode: status);
}
