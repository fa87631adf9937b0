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
    Verify
}

public enum StartupError
{
    /// <summary>
    /// Tells the startup screen whether the device was offline or the server failed.
    /// </summary>
    NoInternet,
    Server
}
