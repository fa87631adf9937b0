namespace Renteno.Referral;

/// <summary>
/// Which overlay is on top of the shell right now.
///
/// <para>
/// The referral prompt asks *is something covering me*, and every overlay already knows its
/// own answer. Collecting the answers into one place is what lets the referral prompt wait
/// for the right moment instead of racing whatever appears first.
/// </para>
/// </summary>
public readonly record struct ShellOverlays(
    bool SplashUp,
    bool UpdateGateUp,
    bool MaintenanceUp,
    bool PinUp,
    bool OtherModalUp,
    bool PlayerUp)
{
    /// <summary>
    /// Any single overlay counts; the prompt waits until all six are down.
    /// </summary>
    public bool AnyUp => SplashUp || UpdateGateUp || MaintenanceUp || PinUp
                      || OtherModalUp || PlayerUp;
}
