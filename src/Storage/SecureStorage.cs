using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Serialization;
using Renteno.Config;
using Renteno.Helpers;
using Renteno.Models;

namespace Renteno.Storage;

/// <summary>The device's stored credentials; only the token the app API accepts is read.</summary>
public sealed class StoredCredentials
{
    [JsonPropertyName("deviceToken")]
    public string? DeviceToken { get; set; }
}

/// <summary>
/// The small settings that have no file of their own: watch progress, the player's remembered
/// speed and aspect, the theme, and the device credentials. One JSON document in the data folder,
/// sealed for the current Windows user with DPAPI like IptvStore's files, read once when first
/// used and written whole on every change.
/// </summary>
public sealed class SecureStorage
{
    const string LogFile = "storage.log";
    const string FileName = "secure_storage.bin";

    /// <summary>The one store of the process.</summary>
    public static SecureStorage Shared { get; } = new();

    private sealed class Data
    {
        [JsonPropertyName("watch")]
        public List<WatchProgress> Watch { get; set; } = new();
        [JsonPropertyName("rememberSpeed")]
        public bool RememberSpeed { get; set; }
        /// <summary>In hundredths, so 100 is normal speed.</summary>
        [JsonPropertyName("rememberedSpeed")]
        public int RememberedSpeed { get; set; } = 100;
        [JsonPropertyName("rememberAspect")]
        public bool RememberAspect { get; set; }
        /// <summary>An index into the player's aspect list, 0 being "Auto".</summary>
        [JsonPropertyName("rememberedAspect")]
        public int RememberedAspect { get; set; }
        [JsonPropertyName("themeMode")]
        public string? ThemeMode { get; set; }
        [JsonPropertyName("credentials")]
        public StoredCredentials? Credentials { get; set; }
    }

    private readonly string _path = Path.Combine(AppConfig.DataDir, FileName);
    private readonly object _gate = new();
    private readonly Data _data;

    private SecureStorage() => _data = Read();

    /// <summary>Every title with progress, the most recently written first. A copy, so the caller may keep it.</summary>
    public List<WatchProgress> WatchProgressList
    {
        get { lock (_gate) return [.. _data.Watch]; }
    }

    /// <summary>Stores the entry in place of any earlier one for the same title.</summary>
    public void PutWatchProgress(WatchProgress entry)
    {
        lock (_gate)
        {
            _data.Watch.RemoveAll(w => w.ImdbId == entry.ImdbId);
            _data.Watch.Insert(0, entry);
            Save();
        }
    }

    public void RemoveWatchProgress(string imdbId)
    {
        lock (_gate)
        {
            // Nothing stored for the title writes nothing.
            if (_data.Watch.RemoveAll(w => w.ImdbId == imdbId) > 0) Save();
        }
    }

    /// <summary>
    /// Where to resume: the stored position when the entry is for this season and episode (a film
    /// passes none), else 0.
    /// </summary>
    public long StoredPosition(string imdbId, int? season, int? episode)
    {
        lock (_gate)
        {
            var e = _data.Watch.FirstOrDefault(w => w.ImdbId == imdbId);
            return e is not null && (season is null || e.Season == season) && (episode is null || e.Episode == episode)
                ? e.PositionMs
                : 0;
        }
    }

    public bool RememberSpeed { get => _data.RememberSpeed; set => Set(() => _data.RememberSpeed = value); }

    public int RememberedSpeed { get => _data.RememberedSpeed; set => Set(() => _data.RememberedSpeed = value); }

    public bool RememberAspect { get => _data.RememberAspect; set => Set(() => _data.RememberAspect = value); }

    public int RememberedAspect { get => _data.RememberedAspect; set => Set(() => _data.RememberedAspect = value); }

    /// <summary>The theme as its word ("dark", "light", ...); null until one is chosen.</summary>
    public string? ThemeMode { get => _data.ThemeMode; set => Set(() => _data.ThemeMode = value); }

    /// <summary>The stored credentials, or null when the device has none.</summary>
    public StoredCredentials? GetCredentials() => _data.Credentials;

    private void Set(Action change)
    {
        lock (_gate)
        {
            change();
            Save();
        }
    }

    private Data Read()
    {
        try
        {
            return File.Exists(_path)
                ? JsonSerializer.Deserialize<Data>(ProtectedData.Unprotect(File.ReadAllBytes(_path), null, DataProtectionScope.CurrentUser)) ?? new()
                : new();
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or JsonException or CryptographicException)
        {
            // A file that cannot be read starts the store empty; the next write replaces it.
            FileLog.Append(LogFile, $"{FileName} read failed, starting empty: {ex.Message}");
            return new();
        }
    }

    private void Save()
    {
        try
        {
            // Temp + move, so a crash mid-write leaves the old file whole.
            string tmp = _path + ".tmp";
            File.WriteAllBytes(tmp, ProtectedData.Protect(JsonSerializer.SerializeToUtf8Bytes(_data), null, DataProtectionScope.CurrentUser));
            File.Move(tmp, _path, overwrite: true);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            // Memory already holds the change, so it lasts until the app closes.
            FileLog.Append(LogFile, $"{FileName} write failed, the change lasts this session only: {ex.Message}");
        }
    }
}
