/*
 * Downloads an update installer into a staging folder under the cache directory, checks its
 * SHA-256 against an expected hex digest, and can start it. FetchAsync lets one fetch run at a
 * time. It reuses a staged file whose digest already matches; otherwise it streams the body to a
 * ".part" file while reporting progress, and gives it the final name only after the digest
 * matches. After staging, Sweep clears other files from the folder and empties the legacy folder
 * under the data directory. Note writes timestamped lines to update.log, and Launch starts the
 * staged file silently.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using Renteno.Config;

namespace Renteno.Update {
    public static class InstallerDownload {
        private static readonly HttpClient Http = new HttpClient { Timeout = TimeSpan.FromMinutes(10) };

        /// <summary>
        /// Allows one fetch at a time, so two callers never write the same ".part" file or sweep
        /// the folder while another fetch is writing it.
        /// </summary>
        private static readonly SemaphoreSlim Gate = new SemaphoreSlim(1, 1);

        public enum Phase { Idle, Running, Ready, Failed }

        /// <summary>
        /// Percent is null when the length is unknown or the phase is Idle or Failed, and Path is
        /// set only with Ready.
        /// </summary>
        public readonly record struct Progress(Phase Phase, int? Percent, string Path);

        private static string StageDir => Path.Combine(AppConfig.CacheDir, "update");

        private static string LegacyStageDir => Path.Combine(AppConfig.DataDir, "update");

        /// <summary>
        /// The spared name is compared case-insensitively. In the current folder, ".log" files and
        /// the spared file survive; every file in the legacy folder is deleted. An error in one
        /// folder is logged and the other folder is still swept.
        /// </summary>
        internal static void Sweep(string keep = null) {
            foreach (var (dir, spared, autoLog) in new[] {
                (StageDir, keep, true),
                (LegacyStageDir, (string)null, false),
            }) {
                try {
                    if (!Directory.Exists(dir)) {
                        continue;
                    }

                    foreach (var path in Directory.EnumerateFiles(dir)) {
                        var name = Path.GetFileName(path);
                        if (autoLog && name.EndsWith(".log", StringComparison.OrdinalIgnoreCase)) {
                            continue;
                        }

                        if (spared != null && string.Equals(name, spared, StringComparison.OrdinalIgnoreCase)) {
                            continue;
                        }

                        TryDelete(path);
                    }

                    // Only the legacy folder is removed once empty; the current one stays because
                    // Note writes its logs there.
                    if (!autoLog && !Directory.EnumerateFileSystemEntries(dir).Any()) {
                        try { Directory.Delete(dir); } catch (Exception e) {
                            Note("could not remove the legacy stage dir: " + e.Message);
                        }
                    }
                } catch (Exception e) {
                    Note("sweep of " + dir + " failed: " + e.Message);
                }
            }
        }

        /// <summary>
        /// Swallows every failure so that logging can never make a caller throw; it creates the
        /// folder first because it may run before any fetch.
        /// </summary>
        internal static void Note(string message) {
            try {
                Directory.CreateDirectory(StageDir);
                File.AppendAllText(Path.Combine(StageDir, "update.log"), $"{DateTime.Now:yyyy-MM-dd HH:mm:ss}  {message}{Environment.NewLine}");
            } catch {
            }
        }

        public static async Task<string> FetchAsync(string url, string expectedSha256, Action<Progress> onProgress, CancellationToken ct = default) {
            // 64 is the hex length of a 256-bit digest; a refused call reports Failed and returns
            // null without taking the gate.
            if (string.IsNullOrEmpty(url) || expectedSha256.Length != 64) {
                Note($"refused: url='{url}' digest length {expectedSha256.Length}");
                onProgress(new Progress(Phase.Failed, null, null));
                return null;
            }

            // If cancelled while waiting, this throws before the try, so the gate is not released
            // for a slot never taken.
            await Gate.WaitAsync(ct).ConfigureAwait(false);
            try {
                Directory.CreateDirectory(StageDir);

                // A URL path of "/files/Setup-2.exe" gives "Setup-2.exe"; a path ending in "/"
                // gives an empty name and falls back to the fixed default.
                var name = Path.GetFileName(new Uri(url).AbsolutePath);
                if (string.IsNullOrEmpty(name)) {
                    name = "Renteno-Setup.exe";
                }

                var target = Path.Combine(StageDir, name);
                var partial = target + ".part";

                if (File.Exists(target) && string.Equals(await Sha256OfAsync(target, ct).ConfigureAwait(false), expectedSha256, StringComparison.OrdinalIgnoreCase)) {
                    Note("already staged, reusing " + name);
                    Sweep(name);
                    onProgress(new Progress(Phase.Ready, 100, target));
                    return target;
                }

                Note("downloading " + name);
                onProgress(new Progress(Phase.Running, null, null));

                // ResponseHeadersRead streams the body instead of buffering it, and a non-success
                // status throws into the general catch below, which reports Failed.
                using (var res = await Http.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, ct).ConfigureAwait(false)) {
                    res.EnsureSuccessStatusCode();

                    // A missing Content-Length gives 0, which makes every progress report carry a
                    // null Percent.
                    var total = res.Content.Headers.ContentLength.GetValueOrDefault();
                    await using var src = await res.Content.ReadAsStreamAsync(ct).ConfigureAwait(false);
                    await using var dst = File.Create(partial);

                    var buffer = new byte[81920];
                    long soFar = 0;
                    int read;
                    while ((read = await src.ReadAsync(buffer, ct).ConfigureAwait(false)) > 0) {
                        await dst.WriteAsync(buffer.AsMemory(0, read), ct).ConfigureAwait(false);
                        soFar += read;
                        // For example, 40,960 of 163,840 bytes gives 4,096,000 / 163,840 = 25.
                        onProgress(new Progress(Phase.Running, total > 0 ? (int)(soFar * 100 / total) : (int?)null, null));
                    }
                }

                // This hash runs after the using block has closed both streams, so the whole
                // written file is read.
                var digest = await Sha256OfAsync(partial, ct).ConfigureAwait(false);
                if (!string.Equals(digest, expectedSha256, StringComparison.OrdinalIgnoreCase)) {
                    Note("digest mismatch: expected " + expectedSha256 + ", got " + digest);
                    TryDelete(partial);
                    onProgress(new Progress(Phase.Failed, null, null));
                    return null;
                }

                // Only now does it take the verified name, so "already staged" can never mean "unverified".
                TryDelete(target);
                // The old target is deleted first because this overload of File.Move throws when
                // the destination exists.
                File.Move(partial, target);

                Note("staged " + name);
                Sweep(name);
                onProgress(new Progress(Phase.Ready, 100, target));
                return target;
            } catch (OperationCanceledException) {
                throw;
            } catch (Exception e) {
                Note("download failed: " + e.Message);
                onProgress(new Progress(Phase.Failed, null, null));
                return null;
            } finally {
                Gate.Release();
            }
        }

        /// <summary>
        /// Returns true as soon as the process starts, without waiting for it; the arguments
        /// request a silent install that writes install.log into the stage folder.
        /// </summary>
        public static bool Launch(string stagedPath) {
            if (!File.Exists(stagedPath)) {
                Note("cannot launch: the staged installer is gone (" + stagedPath + ")");
                return false;
            }

            try {
                var log = Path.Combine(StageDir, "install.log");
                Process.Start(new ProcessStartInfo(stagedPath) {
                    UseShellExecute = true,
                    Arguments = "/VERYSILENT /NORESTART /CURRENTUSER /RELAUNCH=1 /LOG=\"" + log + "\"",
                });
                return true;
            } catch (Exception e) {
                Note("could not launch " + stagedPath + ": " + e.Message);
                return false;
            }
        }

        private static async Task<string> Sha256OfAsync(string path, CancellationToken ct) {
            await using var stream = File.OpenRead(path);
            using var sha = SHA256.Create();
            var hash = await sha.ComputeHashAsync(stream, ct).ConfigureAwait(false);
            // Gives lowercase hex, though every comparison with the expected digest ignores case
            // anyway.
            return Convert.ToHexString(hash).ToLowerInvariant();
        }

        /// <summary>
        /// A missing file is a no-op, and a failed delete is logged rather than thrown.
        /// </summary>
        private static void TryDelete(string path) {
            try {
                if (File.Exists(path)) {
                    File.Delete(path);
                }
            } catch (Exception e) {
                Note("could not delete " + path + ": " + e.Message);
            }
        }
    }
}
