namespace Renteno.Helpers;

public enum ChromeExpiry
{
    /// <summary>
    /// How the player chrome behaves when its timer runs out: hide it, start the timer again, or
    /// keep it up.
    /// </summary>
    Hide,
    Rearm,
    Stay
}

public interface ILockSurface
{
    /// <summary>
    /// True while a content lock keeps this surface from showing.
    /// </summary>
    bool HiddenByLock { get; }
}

public enum LaunchAction
{
    BuildPlayerCache,
    Run,
    HandOver
}

public enum PosterLabelMode
{
    Hidden,
    Over,
    Below
}

public enum PosterRatingMode
{
    Hidden,
    Over,
    Below
}

public enum ThemeMode
{
    /// <summary>
    /// Follow the OS light/dark switch
    /// </summary>
    System,
    Dark,
    Light,

    /// <summary>
    /// Pure-black dark variant
    /// </summary>
    Oled
}
