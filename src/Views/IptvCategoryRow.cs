namespace Renteno.Views;

/// <summary>
/// One chip of the catalogue's category row: the category's id and the name it shows.
/// </summary>
public sealed record IptvCategoryRow(string Id, string Name);
