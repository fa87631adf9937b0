// Stand-in for the app's own API (AppConfig.AppApiUrl), which cannot be reached from here. It runs
// in-process on 127.0.0.1 with a free port, keeps everything in memory for as long as it runs and
// takes any device token the client sends as the user's identity (the sign-in service is not rebuilt).
// Each group of routes lives in its own file: Referral.cs, IptvAccounts.cs, Catalogue.cs.
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Renteno.Stubs.AppApi;

/// <summary>
/// The app API stand-in. The running instance is registered as a service, so a route handler reaches
/// this server's state by taking an <see cref="AppApiServer"/> parameter.
/// </summary>
public sealed partial class AppApiServer : IAsyncDisposable
{
    private WebApplication? _app;

    /// <summary>The address to hand to the client (RENTENO_APP_API_URL), without a trailing slash.</summary>
    public string BaseUrl { get; private set; } = "";

    /// <summary>Starts a server on 127.0.0.1 with a port the system picks.</summary>
    public static async Task<AppApiServer> StartAsync()
    {
        var server = new AppApiServer();
        var builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        builder.WebHost.UseUrls("http://127.0.0.1:0");
        builder.Services.AddSingleton(server);
        var app = builder.Build();
        MapReferral(app);
        MapIptvAccounts(app);
        MapCatalogue(app);
        await app.StartAsync();
        server._app = app;
        server.BaseUrl = app.Urls.First().TrimEnd('/');
        return server;
    }

    public async ValueTask DisposeAsync()
    {
        if (_app is null) return;
        await _app.StopAsync();
        await _app.DisposeAsync();
        _app = null;
    }

    /// <summary>The IPTV account routes (IptvAccounts.cs).</summary>
    static partial void MapIptvAccounts(WebApplication app);

    /// <summary>The catalogue routes (Catalogue.cs).</summary>
    static partial void MapCatalogue(WebApplication app);
}
