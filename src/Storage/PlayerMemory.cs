using Renteno.Playback;

namespace Renteno.Storage;

/// <summary>
/// The player speed and aspect a person asked to keep.
///
/// <para>
/// Kept deliberately small: one player-wide number each, reset when either option is
/// switched on, and read when a movie opens.
/// </para>
/// </summary>
public static class PlayerMemory
{
    private static SecureStorage Storage => SecureStorage.Shared;

    /// <summary>
    /// Switching it on starts the remembered speed over at 100, normal speed.
    /// Switching it off leaves the remembered speed as it was.
    /// </summary>
    public static bool RememberSpeed
    {
        get => Storage.RememberSpeed;
        set
        {
            // Setting the same value again must not reset the remembered speed.
            if (Storage.RememberSpeed == value) return;

            // The reset is written before the switch, so nothing can read a stale speed with the
            // switch already on.
            if (value) Storage.RememberedSpeed = 100;
            Storage.RememberSpeed = value;
        }
    }

    /// <summary>See <see cref="RememberSpeed"/> — switching it on starts the remembered aspect over at 0, "Auto".</summary>
    public static bool RememberAspect
    {
        get => Storage.RememberAspect;
        set
        {
            if (Storage.RememberAspect == value) return;

            // Same order as speed: the aspect goes back to 0 before remembering is turned on.
            if (value) Storage.RememberedAspect = 0;
            Storage.RememberAspect = value;
        }
    }

    /// <summary>The speed a movie should open at.</summary>
    public static int StartSpeed(bool applies) =>
        PlayerMemoryRules.StartSpeed(applies, RememberSpeed, Storage.RememberedSpeed);

    /// <summary>Same answer, for the aspect ratio.</summary>
    public static int StartAspect(bool applies) =>
        PlayerMemoryRules.StartAspect(applies, RememberAspect, Storage.RememberedAspect);

    /// <summary>Records the speed only when the rules say this surface records it.</summary>
    public static void RecordSpeed(bool applies, int hundredths)
    {
        // Whether to record is decided by the shared rules, from this surface and the switch
        // together.
        if (PlayerMemoryRules.Records(applies, RememberSpeed))
            Storage.RememberedSpeed = hundredths;
    }

    /// <summary>Records the aspect only when the rules say this surface records it.</summary>
    public static void RecordAspect(bool applies, int index)
    {
        if (PlayerMemoryRules.Records(applies, RememberAspect))
            Storage.RememberedAspect = index;
    }
}

/// <summary>
/// What <see cref="PlayerMemory"/> decides, without the store: a surface the memory applies to
/// opens at the remembered value while remembering is on, and records only then.
/// </summary>
public static class PlayerMemoryRules
{
    /// <summary>The remembered speed, or 100, normal speed.</summary>
    public static int StartSpeed(bool applies, bool remember, int remembered) => applies && remember ? remembered : 100;

    /// <summary>The remembered aspect, or 0, "Auto".</summary>
    public static int StartAspect(bool applies, bool remember, int remembered) => applies && remember ? remembered : 0;

    public static bool Records(bool applies, bool remember) => applies && remember;
}
