using System.IO;

using Renteno.Config;

namespace Renteno.Storage;

/// <summary>
/// The one saved channel, read once per launch and written when its state asks.
///
/// One file of its own, written from inside the app whenever the choice changes.
/// </summary>
public static class StartupChannelStore
{
    private const string FileName = "startup_channel.json";
    private const string LogFile = "storage.log";
    private static bool _read;
    private static StartupChannel _value;

    /// <summary>Raised on every set, so the settings screen can keep its summary caught up.</summary>
    public static event Action Changed;

    public static StartupChannel Current
    {
        get
        {
            // Read only on first use; later edits to the file on disk are not seen until restart.
            if (_read) return _value;

            // Set before the read, so a failed read is not retried on every access.
            _read = true;

            try
            {
                var file = Path.Combine(AppConfig.DataDir, FileName);
                _value = File.Exists(file) ? StartupChannelRules.Parse(File.ReadAllText(file)) : null;
            }
            catch (Exception ex)
            {
                Renteno.Helpers.FileLog.Append(LogFile, "startup_channel.json read failed, no startup channel: " + ex.Message);
                _value = null;
            }

            return _value;
        }
    }

    public static void Set(StartupChannel value)
    {
        // Memory is updated first and holds even if the file write below fails.
        _read = true;
        _value = value;

        var file = Path.Combine(AppConfig.DataDir, FileName);

        try
        {
            // Null means no channel: the file is removed rather than written empty.
            if (value == null)
            {
                if (File.Exists(file))
                    File.Delete(file);
            }
            else
            {
                Directory.CreateDirectory(AppConfig.DataDir);

                // Written to a side file and moved over, so a failure mid-write never leaves half
                // a JSON file.
                var temp = file + ".tmp";
                File.WriteAllText(temp, StartupChannelRules.Format(value));
                File.Move(temp, file, overwrite: true);
            }
        }
        catch (Exception ex)
        {
            // The pin holds for this session and quietly empties on the next — the app still
            // works. Not swallowed outright, because "why did my channel stop opening on TV"
            // is then answerable.
            Renteno.Helpers.FileLog.Append(LogFile, "startup_channel.json write failed, the choice holds for this session: " + ex.Message);
        }

        // Raised even when the write failed, because memory already holds the new value.
        Changed?.Invoke();
    }

    /// <summary>
    /// An account changing URL forgets any startup channel on it — the address it was picked
    /// from may no longer be theirs, and a pin that opens on a stranger's channel is worse
    /// than none.
    /// </summary>
    public static void ForgetAccount(string accountId)
    {
        // Reads through Current so a channel saved on disk but not yet loaded is still forgotten.
        if (Current is { } current && current.AccountId == accountId) Set(null);
    }
}
