/*
 * Builds HttpClients whose handler reads the device token at send time, so a token set later also
 * applies to clients already built.
 */
using System.Net.Http;
using System.Net.Http.Headers;

namespace Renteno.Network;

/// <summary>Device-token auth for the /v2/app/ endpoints: requests to those paths carry
/// "Authorization: Bearer &lt;token&gt;" once a device token is set.</summary>
public static class AppApi
{
    /// <summary>
    /// Volatile so sends on other threads see the latest token without locking.
    /// </summary>
    private static volatile string? _deviceToken;
    public static string? DeviceToken { get => _deviceToken; set => _deviceToken = value; }

    /// <summary>
    /// Each call builds a new handler chain; for example, 20 gives a 20-second timeout.
    /// </summary>
    public static HttpClient Client(int timeoutSeconds) =>
        new(new BearerHandler()) { Timeout = TimeSpan.FromSeconds(timeoutSeconds) };

    private sealed class BearerHandler : DelegatingHandler
    {
        public BearerHandler() : base(new HttpClientHandler()) { }
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            if (request.RequestUri?.AbsolutePath.Contains("/v2/app/") == true)
            {
                // Reads the field once so the null check and the header use the same value.
                var token = _deviceToken;
                if (token is not null) request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            }
            return base.SendAsync(request, cancellationToken);
        }
    }
}
