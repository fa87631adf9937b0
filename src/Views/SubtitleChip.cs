/*
 * Immutable record pairing a code and label with a selection flag.
 */
namespace Renteno.Views;

public sealed record SubtitleChip(string Code, string Label, bool IsSelected);
