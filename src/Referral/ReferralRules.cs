namespace Renteno.Referral;

/// <summary>
/// The referral rules that need no server: the code's shape, the server's refusal words, and the
/// reading of the device signals.
/// </summary>
public static class ReferralRules
{
    /// <summary>A referral code is this many digits.</summary>
    private const int CodeLength = 6;

    /// <summary>Words in the hardware strings that only virtual machines report.</summary>
    private static readonly string[] VirtualMarks =
    [
        "vmware", "virtualbox", "vbox", "qemu", "kvm", "xen", "parallels", "bochs", "innotek", "virtual machine",
    ];

    /// <summary>The ASCII digits of <paramref name="text"/> in order, at most <paramref name="max"/> of them.</summary>
    public static string DigitsOnly(string text, int max)
        => new(text.Where(char.IsAsciiDigit).Take(max).ToArray());

    /// <summary>True for exactly six ASCII digits.</summary>
    public static bool IsCodeFormat(string code)
        => code.Length == CodeLength && code.All(char.IsAsciiDigit);

    /// <summary>
    /// The server's refusal of an entered code. Status 0 means no answer at all; otherwise the error
    /// word names the reason, and a word this client does not know reads as Unknown.
    /// </summary>
    public static ReferralEntryError? ErrorFor(int status, string? error) => (status, error) switch
    {
        (0, _) => ReferralEntryError.Network,
        (_, "invalid_format") => ReferralEntryError.InvalidFormat,
        (_, "not_found") => ReferralEntryError.NotFound,
        (_, "own_code") => ReferralEntryError.OwnCode,
        (_, "already_entered") => ReferralEntryError.AlreadyEntered,
        (_, "device_already_referred") => ReferralEntryError.DeviceAlreadyReferred,
        (_, "window_closed") => ReferralEntryError.WindowClosed,
        (_, "ip_already_used") => ReferralEntryError.IpAlreadyUsed,
        (_, "too_many_attempts") or (429, _) => ReferralEntryError.TooManyAttempts,
        _ => ReferralEntryError.Unknown,
    };

    /// <summary>True when any of the hardware strings names a virtual machine.</summary>
    public static bool LooksVirtual(IEnumerable<string> values)
        => values.Any(v => VirtualMarks.Any(m => v.Contains(m, StringComparison.OrdinalIgnoreCase)));

    /// <summary>
    /// A registry string made safe to show and send: trimmed, without control characters, at most
    /// 128 characters; blank reads as null.
    /// </summary>
    public static string? SignalValue(string? raw)
    {
        var clean = new string((raw ?? "").Where(c => !char.IsControl(c)).ToArray()).Trim();
        return clean.Length == 0 ? null : clean.Length > 128 ? clean[..128] : clean;
    }
}
