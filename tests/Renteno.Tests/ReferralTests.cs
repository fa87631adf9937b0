using Renteno.Network;
using Renteno.Referral;
using Renteno.Stubs.AppApi;
using Xunit;

namespace Renteno.Tests;

/// <summary>ReferralClient against the app API stand-in; each device token is one user there.</summary>
public class ReferralTests : IAsyncLifetime
{
    private AppApiServer _api = null!;

    public async Task InitializeAsync()
    {
        _api = await AppApiServer.StartAsync();
        Environment.SetEnvironmentVariable("RENTENO_APP_API_URL", _api.BaseUrl);
    }

    /// <summary>
    /// Clears the process-wide token and address so no later test inherits them.
    /// </summary>
    public async Task DisposeAsync()
    {
        AppApi.DeviceToken = null;
        Environment.SetEnvironmentVariable("RENTENO_APP_API_URL", null);
        await _api.DisposeAsync();
    }

    [Fact]
    public async Task AFriendsCodeIsTakenOnceAndEachRefusalIsNamed()
    {
        AppApi.DeviceToken = "friend";
        var code = await ReferralClient.ClaimAsync(null);
        Assert.NotNull(code);
        Assert.Equal(ReferralEntryError.OwnCode, await ReferralClient.EnterAsync(code!));

        AppApi.DeviceToken = "newcomer";
        // Picks a six-digit code that differs from the claimed one, so NotFound cannot come from a
        // match.
        Assert.Equal(ReferralEntryError.NotFound, await ReferralClient.EnterAsync(code == "111111" ? "222222" : "111111"));
        Assert.Null(await ReferralClient.EnterAsync(code!));
        Assert.Equal("entered", ReferralClient.Status?.EntryState);
        Assert.Equal(ReferralEntryError.AlreadyEntered, await ReferralClient.EnterAsync(code!));

        await _api.DisposeAsync();
        Assert.Equal(ReferralEntryError.Network, await ReferralClient.EnterAsync(code!));
    }

    [Fact]
    public void AMalformedCodeIsRefusedBeforeAnyRequest() // ReferralEntryView submits only what passes this
    {
        Assert.All(new[] { "12345", "12a456", "١٢٣٤٥٦" }, c => Assert.False(ReferralRules.IsCodeFormat(c)));
    }

    [Fact]
    public async Task AWatchBeatIsCountedForItsTitle()
    {
        AppApi.DeviceToken = "viewer";
        ReferralClient.Beat(new WatchSubject("iptv", "42", Name: "News"), 60);
        ReferralClient.Beat(new WatchSubject("iptv", "42", Name: "News"), 60);
        // Beat is called without await, so this polls up to 50 times at 100 ms until both
        // 60-second beats are counted.
        for (var i = 0; i < 50 && _api.WatchedSeconds("viewer", "iptv", "42") < 120; i++) await Task.Delay(100);
        Assert.Equal(120, _api.WatchedSeconds("viewer", "iptv", "42"));
    }
}
