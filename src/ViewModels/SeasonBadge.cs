/*
 * One enum giving a season's badge: none, new or ongoing.
 */
namespace Renteno.ViewModels;

public enum SeasonBadge
{
    None,
    New,
    Ongoing
}
