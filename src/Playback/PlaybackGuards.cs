namespace Renteno.Playback;

/// <summary>
/// What the user answered after a playback break, in one of the recovery prompts
/// </summary>
public enum BreakAnswer
{
    Recover,
    Fail
}

/// <summary>
/// Which face the volume icon wears
/// </summary>
public enum VolumeMark
{
    Off,
    Low,
    High
}
