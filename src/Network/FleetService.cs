namespace Renteno.Network;

/// <summary>
/// The relay fleet's state, as the quiet restart reads it. The relay/tunnel subsystem that would
/// carry proxy work is not part of this source, so no work is ever in flight here and
/// <see cref="ProxyWork"/> answers false.
/// </summary>
public sealed class FleetService
{
    public static FleetService Shared { get; } = new();

    /// <summary>Whether relay work is running that a restart would cut off; always false here.</summary>
    public bool ProxyWork => false;
}
