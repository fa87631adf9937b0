/*
 * Stages update installers in the background on a timer. The first tick runs after 45 seconds and
 * later ticks follow at one minute past the discovery client's minimum interval. Each tick
 * refreshes discovery, evaluates the update gate against the dismissed update, and fetches the
 * installer of a required or optional update. When no such update has a valid digest, the tick
 * sweeps the staging folder instead. _busy stops ticks from overlapping, and _staged holds the
 * last staged digest so that later ticks skip it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Renteno.Config;
using Renteno.Helpers;
using Renteno.Network;
using Renteno.Storage;
using Renteno.Views;

namespace Renteno.Update {
    internal static class UpdateStager {
        private static readonly TimeSpan FirstDelay = TimeSpan.FromSeconds(45);

        private static readonly TimeSpan Interval = DiscoveryClient.MinimumInterval + TimeSpan.FromMinutes(1);

        private static Timer _timer;

        /// <summary>
        /// Starts empty, which can never equal a 64-character digest, so the first valid update is
        /// always fetched.
        /// </summary>
        private static string _staged = "";

        private static int _busy;

        public static void Start() {
            // The null check keeps one timer across repeated Start calls; the tick task is
            // discarded, and its failures are logged inside.
            _timer ??= new Timer(_ => _ = TickAsync(), null, FirstDelay, Interval);
        }

        private static async Task TickAsync() {
            // Exchange returns the previous value, so 1 means an earlier tick is still running and
            // this one is skipped.
            if (Interlocked.Exchange(ref _busy, 1) == 1) {
                return;
            }

            try {
                await DiscoveryClient.RefreshAsync(false).ConfigureAwait(false);

                var (installer, sha) = UpdateGateView.Evaluate(SecureStorage.Shared.DismissedUpdate) switch {
                    UpdateGateView.Level.Required r => (r.Installer, r.Sha256),
                    UpdateGateView.Level.Optional o => (o.Installer, o.Sha256),
                    _ => ("", "")
                };

                if (installer.Length == 0 || sha.Length != 64) {
                    // Don't let the staging folder grow without limit.
                    InstallerDownload.Sweep();
                    return;
                }

                if (string.Equals(sha, _staged, StringComparison.OrdinalIgnoreCase)) {
                    return;
                }

                InstallerDownload.Note("background tick found an update to stage");

                // When the fetch returns null, _staged is unchanged, so the next tick tries again.
                if (await InstallerDownload.FetchAsync(installer, sha, _ => { }).ConfigureAwait(false) != null) {
                    _staged = sha;
                }
            } catch (Exception e) {
                InstallerDownload.Note("background stage failed: " + e.Message);
            } finally {
                Interlocked.Exchange(ref _busy, 0);
            }
        }
    }
}
