namespace Renteno.Helpers;

/// <summary>
/// The lead of a grid page, shown above its cards.
/// </summary>
public interface IGridLead
{
}

/// <summary>
/// A lead that takes the grid's header place.
/// </summary>
public interface IGridHeader
{
}

/// <summary>
/// A lead drawn over the page's backdrop.
/// </summary>
public interface IGridBackdropLead
{
}
