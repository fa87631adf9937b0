using System.Net.Http;
using System.Text.Json;
using Renteno.Config;

namespace Renteno.Network;

/// <summary>One announcement banner: id, title and body.</summary>
public sealed record Announcement(string Id, string Title, string Body);

/// <summary>Fetches the current announcement from the app API. A miss, a transport error or
/// the no-announcement body all resolve to null.</summary>
public static class AnnouncementRepository
{
    /// <summary>
    /// One shared client for the process; a 20 second timeout surfaces as an exception caught
    /// below.
    /// </summary>
    private static readonly HttpClient Client = AppApi.Client(20);

    /// <summary>Change counter, bumped by <see cref="SignalChanged"/>.</summary>
    public static int Changed;

    /// <summary>
    /// Interlocked keeps concurrent signals from losing increments; readers compare the counter to
    /// detect changes.
    /// </summary>
    public static void SignalChanged() => Interlocked.Increment(ref Changed);

    public static async Task<Announcement?> FetchAsync()
    {
        try
        {
            var url = $"{AppConfig.AppApiUrl}/announcement?locale={AppConfig.ContentLocale}";
            using var response = await Client.GetAsync(url);
            if (!response.IsSuccessStatusCode) return null;
            var body = await response.Content.ReadAsStringAsync();
            // The service may answer with a literal JSON null to mean no announcement.
            if (string.IsNullOrWhiteSpace(body) || body.Trim() == "null") return null;

            using var doc = JsonDocument.Parse(body);
            var root = doc.RootElement;
            // GetString throws if a field is not a JSON string; that lands in the catch and yields
            // null.
            string? id = root.TryGetProperty("id", out var idElement) ? idElement.GetString() : null;
            string? title = root.TryGetProperty("title", out var titleElement) ? titleElement.GetString() : null;
            string? text = root.TryGetProperty("body", out var bodyElement) ? bodyElement.GetString() : null;
            // A banner missing any of id, title or body is treated as no announcement.
            if (string.IsNullOrEmpty(id) || string.IsNullOrEmpty(title) || string.IsNullOrEmpty(text)) return null;
            return new Announcement(id, title, text);
        }
        catch (Exception)
        {
            return null;
        }
    }
}
