using Renteno.Config;
using Renteno.Helpers;

namespace Renteno.Storage;

/// <summary>The plain settings files of <see cref="IptvStore"/>, kept in the data directory.</summary>
public static partial class IptvStore
{
    /// <summary>A file's text, or null when it is missing or cannot be read.</summary>
    static string? ReadText(string file)
    {
        try
        {
            lock (FileGate)
            {
                var full = Path.Combine(AppConfig.DataDir, file);
                return File.Exists(full) ? File.ReadAllText(full) : null;
            }
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            FileLog.Append(LogFile, $"{file} read failed: {ex.GetType().Name}");
            return null;
        }
    }

    /// <summary>Writes through a temp file and a move, so a crash leaves the old text or the new.</summary>
    static void WriteText(string file, string text)
    {
        try
        {
            lock (FileGate)
            {
                var full = Path.Combine(AppConfig.DataDir, file);
                File.WriteAllText(full + ".tmp", text);
                File.Move(full + ".tmp", full, overwrite: true);
            }
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            FileLog.Append(LogFile, $"{file} write failed: {ex.GetType().Name}");
        }
    }

    static void DeleteFile(string file)
    {
        try
        {
            lock (FileGate) File.Delete(Path.Combine(AppConfig.DataDir, file));
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            FileLog.Append(LogFile, $"{file} delete failed: {ex.GetType().Name}");
        }
    }
}
