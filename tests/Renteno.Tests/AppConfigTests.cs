/*
 * Checks three things the config exposes: reading it leaves its data and cache folders on disk, a
 * locale with no table row falls back to the English strings, and the app API address comes from
 * an environment variable, with the trailing slash trimmed and a loopback default when the
 * variable is unset.
 */
using Renteno.Config;
using Xunit;

namespace Renteno.Tests;

public class AppConfigTests
{
    [Fact]
    public void TheFoldersExistOnceRead()
    {
        Assert.True(Directory.Exists(AppConfig.DataDir));
        Assert.True(Directory.Exists(AppConfig.CacheDir));
    }

    [Fact]
    public void ALocaleWithoutATableRowFallsBackToEnglish()
    {
        // "xx" has no row, so it must resolve to the very same object as "en", not just an equal
        // one.
        Assert.Same(ReferralStrings.For("en"), ReferralStrings.For("xx"));
        // The run's own UI language ("iv" under .ci/run's C locale) reads English where no table has a row for it.
        if (!ReferralStrings.Locales.Contains(AppConfig.DeviceLocale)) Assert.Equal("Startup channel", StartupChannelStrings.Ui.Title);
    }

    [Fact]
    public void TheApiAddressFollowsItsSetting()
    {
        var before = Environment.GetEnvironmentVariable("RENTENO_APP_API_URL");
        try
        {
            Environment.SetEnvironmentVariable("RENTENO_APP_API_URL", "http://127.0.0.1:1234/");
            Assert.Equal("http://127.0.0.1:1234", AppConfig.AppApiUrl);
            Environment.SetEnvironmentVariable("RENTENO_APP_API_URL", null);
            Assert.Equal("http://127.0.0.1:5080", AppConfig.AppApiUrl);
        }
        finally { Environment.SetEnvironmentVariable("RENTENO_APP_API_URL", before); }
    }
}
