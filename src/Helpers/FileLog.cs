using System;
using System.IO;
using Renteno.Config;

namespace Renteno.Helpers;

/// <summary>
/// Append-only log lines for the files the debug buttons read. Bounded rather than rotated,
/// a log that grows past its cap is started over, the recent lines are the ones that matter.
/// </summary>
internal static class FileLog
{
    private static readonly object Lock = new();

    public static void Append(string fileName, string line)
    {
        try
        {
            var path = Path.Combine(AppConfig.CacheDir, fileName);
            lock (Lock)
            {
                var info = new FileInfo(path);
                // Over 256 KB the file is deleted and this line starts the new file.
                if (info.Exists && info.Length > 256 * 1024) info.Delete();
                // Local clock time only, no date, since the file restarts whenever it grows past
                // its cap.
                File.AppendAllText(path, DateTime.Now.ToString("HH:mm:ss.fff") + "  " + line + Environment.NewLine);
            }
        }
        catch { /* diagnostics are best-effort, logging must never break playback */ }
    }
}
