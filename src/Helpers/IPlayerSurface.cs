namespace Renteno.Helpers;

/// <summary>
/// Marks a page that shows a playing picture, so the shell can tell a player from other pages.
/// </summary>
public interface IPlayerSurface
{
}
