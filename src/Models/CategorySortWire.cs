/*
 * Turns a category sort into the token a Discover query carries; CategoryFilter.Query adds
 * "&sort=" only when there is a token.
 */
using System.Text.Json;

namespace Renteno.Models;

public static class CategorySortWire
{
    /// <summary>
    /// Any sort not listed here, Default included, gives null, so no sort parameter is sent.
    /// </summary>
    public static string? Wire(this CategorySort sort) => sort switch
    {
        CategorySort.RatingDesc => "rating_desc",
        CategorySort.RatingAsc => "rating_asc",
        CategorySort.YearDesc => "year_desc",
        CategorySort.YearAsc => "year_asc",
        _ => null,
    };
}
