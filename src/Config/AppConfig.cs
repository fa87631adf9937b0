using System.Globalization;
using System.Text.Json;

namespace Renteno.Config;

/// <summary>
/// Where the app keeps its files, which language it speaks, and the addresses it talks to. The
/// values the code cannot work out come from appsettings.json beside the program; the API address
/// can be pointed elsewhere by the RENTENO_APP_API_URL environment variable.
/// </summary>
public static class AppConfig
{
    /// <summary>The user's own data: accounts, menu, PIN, progress. Created on first read, so no store has to.</summary>
    public static string DataDir { get; } = Folder("Renteno");

    /// <summary>Logs and the catalogue cache; anything here may be deleted.</summary>
    public static string CacheDir { get; } = Folder(Path.Combine("Renteno", "Cache"));

    /// <summary>The two-letter UI language the string tables look up; they fall back to "en".</summary>
    public static string DeviceLocale { get; } = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;

    /// <summary>The language the catalogue is asked for, the same as the UI's.</summary>
    public static string ContentLocale => DeviceLocale;

    public static string AppVersion { get; } = typeof(AppConfig).Assembly.GetName().Version?.ToString(3) ?? "0.0.0";

    /// <summary>The app's own API, without a trailing slash; paths are appended to it.</summary>
    public static string AppApiUrl =>
        (Environment.GetEnvironmentVariable("RENTENO_APP_API_URL") ?? Setting("AppApiUrl")).TrimEnd('/');

    public static string TelegramHandle => Setting("TelegramHandle");

    public static string TelegramUrl => "https://t.me/" + TelegramHandle;

    static string Folder(string name)
    {
        var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), name);
        Directory.CreateDirectory(path);
        return path;
    }

    static string Setting(string name) =>
        Settings.TryGetProperty(name, out var value) ? value.GetString() ?? "" : "";

    static JsonElement Settings => _settings ??= ReadSettings();
    static JsonElement? _settings;

    static JsonElement ReadSettings()
    {
        try
        {
            return JsonDocument.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "appsettings.json"))).RootElement;
        }
        catch (Exception ex) when (ex is IOException or JsonException)
        {
            // Without the file every setting reads as empty.
            return JsonDocument.Parse("{}").RootElement;
        }
    }
}
