using System.IO;
using Renteno.Config;
using Renteno.Helpers;

namespace Renteno.Storage;

/// <summary>
/// Whether the first-run referral question has been asked.
///
/// The flag is a file, written while the app is running, once.
///
/// The snapshot is read once. Every later caller answers from memory instead of the disk,
/// so the answer cannot depend on which of them runs before the file appears.
/// </summary>
public static class ReferralStore
{
    private static readonly string PromptPath =
        Path.Combine(AppConfig.DataDir, "referral_prompt.txt");

    private static bool? _asked;

    /// <summary>Whether the prompt has ever been shown.</summary>
    public static bool PromptAsked
    {
        get
        {
            // Once known, the answer never goes back to the disk for the rest of the run.
            if (_asked is { } asked) return asked;

            try { _asked = File.Exists(PromptPath); }
            catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
            {
                // If the disk cannot be asked, do not ask — a question that might be
                // written twice is worse than one that stays unasked this run. Not
                // written to disk either, so the next start asks properly once it is readable.
                FileLog.Append("referral.log", $"prompt flag unreadable ({ex.GetType().Name}), not asking");
                // Held in memory only, so this run skips the question and the next start reads
                // again.
                _asked = true;
            }

            return _asked.Value;
        }
    }

    /// <summary>Records that the prompt has been shown.</summary>
    public static void MarkPromptAsked()
    {
        // Memory first, so even a failed write keeps the question from showing again in this run.
        _asked = true;

        try
        {
            Directory.CreateDirectory(AppConfig.DataDir);
            // Only the file's existence is checked; the timestamp inside is never read back.
            File.WriteAllText(PromptPath, DateTime.UtcNow.ToString("O"));
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            // Memory alone for this run — the question must never appear twice in one run.
            // Next start the flag file is tried again; worst case the question repeats then.
            FileLog.Append("referral.log", $"prompt flag write failed ({ex.GetType().Name}); held in memory for this run");
        }
    }
}
