namespace Renteno.Network;

/// <summary>Where to dial the realtime socket, as which pop, with which ticket.</summary>
public readonly record struct DialTarget(string WsUrl, string PopId, string Ticket);

/// <summary>How a connection to one pop ended up.</summary>
public readonly record struct PopConnectionOutcome(string PopId, bool Authenticated, bool Rejected, bool Superseded);

/// <summary>The socket's connection state at one moment.</summary>
public readonly record struct ConnectionSnapshot(bool EverDialled, bool Active, bool Authenticated, string PopId);
