namespace Renteno.Playback;

/// <summary>
/// One video rendition of a stream: its height in pixels and its address.
/// </summary>
public sealed record AnimeRendition(int Height, string Url);
