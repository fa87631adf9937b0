using Renteno.Config;
using Renteno.Helpers;

namespace Renteno.Network;

/// <summary>
/// Is the app behind a maintenance notice right now — from two places at once: discovery's
/// appConfig flag and the realtime socket. Either one turns it on.
/// </summary>
public static class Maintenance
{
    /// <summary>
    /// One lock guards the socket notice, the started flag and the poll token source; the event is
    /// always raised outside it.
    /// </summary>
    private static readonly object Gate = new();
    private static DiscoveryConfig.MaintenanceNotice _socket = DiscoveryConfig.MaintenanceNotice.Off;
    private const string LogFile = "maintenance.log";

    private static CancellationTokenSource? _poll;
    private static bool _started;

    /// <summary>
    /// Fires when either input changes — the socket reports a new notice, or the payload's flag flips.
    /// </summary>
    public static event Action? Changed;

    /// <summary>Listen for payload flips. The socket answers on its own.</summary>
    public static void Start()
    {
        lock (Gate)
        {
            // Start is idempotent, so the payload handler is subscribed once however often it is
            // called.
            if (_started) return;
            _started = true;
        }
        DiscoveryConfig.MaintenanceChanged += OnInputsChanged;
        // Runs once at start so a payload already in maintenance starts the re-read loop without
        // waiting for a flip.
        OnInputsChanged();
    }

    /// <summary>
    /// What the socket last said. A notice equal to the current one is ignored.
    /// </summary>
    public static void SetFromSocket(DiscoveryConfig.MaintenanceNotice notice)
    {
        lock (Gate)
        {
            // A repeated notice neither logs nor raises Changed, so a chatty socket costs nothing
            // downstream.
            if (_socket.SameAs(notice)) return;
            _socket = notice;
        }
        FileLog.Append(LogFile, $"socket says {(notice.Active ? "ON" : "off")}");
        OnInputsChanged();
    }

    private static DiscoveryConfig.MaintenanceNotice Socket { get { lock (Gate) return _socket; } }

    /// <summary>The app is in maintenance. The socket is the truthful source; the payload is the floor that makes it safe while the socket is down.</summary>
    public static bool IsActive => DiscoveryConfig.Maintenance.Active || Socket.Active;

    /// <summary>
    /// What the page should say just now. Per-field fallback: a title the notice carries and a body
    /// it dropped — or a payload notice that only has a body — both leave the locked-in copy in
    /// place rather than blanking the half that is missing.
    /// </summary>
    public static (string Title, string Body) Text
    {
        get
        {
            var socket = Socket;
            var p = DiscoveryConfig.Maintenance;
            // The socket wins only if it is active and carries text; otherwise an active payload
            // with text, else the built-in copy.
            var n = socket.Active && (socket.Title != null || socket.Body != null) ? socket
                : p.Active && (p.Title != null || p.Body != null) ? p
                : DiscoveryConfig.MaintenanceNotice.Off;
            var d = AppConfig.DeviceLocale;
            // Each half falls back on its own, so a notice with only a title still shows the
            // localized default body.
            return ((n.Title != null ? DiscoveryConfig.TextFor(n.Title, d) : null) ?? Localized.Ui.MaintenanceTitle,
                    (n.Body != null ? DiscoveryConfig.TextFor(n.Body, d) : null) ?? Localized.Ui.MaintenanceBody);
        }
    }

    private static void OnInputsChanged()
    {
        UpdatePoll();
        // A throwing listener is logged and swallowed so it cannot stop the poll update that
        // already ran.
        try { Changed?.Invoke(); }
        catch (Exception e) { FileLog.Append(LogFile, $"listener threw: {e.Message}"); }
    }

    /// <summary>
    /// Keep the payload-only condition honest while the app runs: a user can leave the app open while
    /// a config drop clears the notice. The loop stops once the payload's flag goes false or the
    /// socket reports the notice itself. It only runs while the socket is silent, so a healthy
    /// socket pays nothing.
    /// </summary>
    private static void UpdatePoll()
    {
        // Read before taking the lock because Socket takes the same lock itself.
        var want = DiscoveryConfig.Maintenance.Active && !Socket.Active;
        lock (Gate)
        {
            // Only one loop runs at a time; a second want while one exists is a no-op.
            if (want && _poll == null)
            {
                _poll = new CancellationTokenSource();
                var token = _poll.Token;
                // The token is captured so the loop can later tell whether it is still the current
                // one.
                _ = Task.Run(() => PollAsync(token));
                FileLog.Append(LogFile, "payload says ON — re-reading discovery every minute");
            }
            else if (!want && _poll != null)
            {
                _poll.Cancel();
                _poll = null;
                FileLog.Append(LogFile, "discovery re-read stopped");
            }
        }
    }

    private static async Task PollAsync(CancellationToken token)
    {
        try
        {
            while (!token.IsCancellationRequested)
            {
                // Jitter so a fleet that started together doesn't re-read together.
                await Task.Delay(PollPeriod(), token).ConfigureAwait(false);
                // A forced refresh that flips the payload flag raises MaintenanceChanged, which
                // lands back in UpdatePoll and may cancel this loop.
                await DiscoveryClient.RefreshAsync(force: true).ConfigureAwait(false);
            }
        }
        catch (OperationCanceledException) { }
        catch (Exception e)
        {
            FileLog.Append(LogFile, $"discovery re-read loop died: {e.Message}");
            // Clears the slot only if it still holds this loop's token, so a newer loop started
            // meanwhile is left alone; the next input change can then start a fresh one.
            lock (Gate) if (_poll?.Token == token) _poll = null;
        }
    }

    /// <summary>
    /// One minute, a touch either way.
    /// </summary>
    private static TimeSpan PollPeriod() =>
        TimeSpan.FromSeconds(Random.Shared.Next(48, 73));
}
