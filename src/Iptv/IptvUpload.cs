namespace Renteno.Iptv;

/// <summary>One upload request, as data.</summary>
public sealed record IptvUploadRequest(string Method, string Path, byte[] Body);

/// <summary>
/// Legacy comes from the caller as it stands; no code here gives it a meaning.
/// </summary>
public sealed record IptvUploadResult(int Status, bool Legacy);
