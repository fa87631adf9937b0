namespace Renteno.Referral;

/// <summary>
/// Why an entered referral code was refused
/// </summary>
public enum ReferralEntryError
{
    /// <summary>
    /// Reasons for refusing a referral code; Unknown covers any refusal not named here.
    /// </summary>
    InvalidFormat,
    NotFound,
    OwnCode,
    AlreadyEntered,
    DeviceAlreadyReferred,
    WindowClosed,
    IpAlreadyUsed,
    TooManyAttempts,
    Network,
    Unknown
}
