namespace Renteno.Views;

public enum PinPurpose
{
    /// <summary>
    /// Tells the PIN dialog which flow it is running, which decides what a correct entry does.
    /// </summary>
    Unlock,
    SetAndLock,
    Change,
    Remove,
    UnlockItem,
    NewPinForServer,
    SetPin,
    Verify,
    /// <summary>A change whose current PIN the settings trip already proved (PinGraceAnswer.SkipToNewPin): starts at the new PIN.</summary>
    ChangeNoVerify,
    /// <summary>A remove whose current PIN the settings trip already proved (PinGraceAnswer.Granted).</summary>
    RemoveNoVerify
}

public enum StartupError
{
    /// <summary>
    /// Tells the startup screen whether the device was offline or the server failed.
    /// </summary>
    NoInternet,
    Server
}
