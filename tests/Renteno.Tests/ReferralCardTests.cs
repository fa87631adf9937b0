using Renteno.Network;
using Renteno.Stubs.AppApi;
using Xunit;

namespace Renteno.Tests;

/// <summary>ReferralCard's own path through ReferralClient against the app API stand-in.</summary>
public class ReferralCardTests
{
    [Fact]
    public async Task ACodeClaimedWithAPinThenAChangedPinReadsAsCodeAndPin() // the card's Get code, then Change PIN
    {
        await using var api = await AppApiServer.StartAsync();
        // These are process-wide settings, so the finally block clears them for later tests.
        Environment.SetEnvironmentVariable("RENTENO_APP_API_URL", api.BaseUrl);
        AppApi.DeviceToken = "holder";
        try
        {
            Assert.Null(await ReferralClient.ClaimAsync("12345"));
            var code = await ReferralClient.ClaimAsync("1234");
            Assert.NotNull(code);
            Assert.False(await ReferralClient.SetPinAsync("567"));
            Assert.True(await ReferralClient.SetPinAsync("5678"));
            Assert.Equal((code, true), (ReferralClient.Status?.Code, ReferralClient.Status!.HasPin));
        }
        finally
        {
            AppApi.DeviceToken = null;
            Environment.SetEnvironmentVariable("RENTENO_APP_API_URL", null);
        }
    }
}
