// Catalogue routes of the app API stand-in: the genre sections of a type, its latest titles and the
// latest episodes, computed from the titles and episodes the test adds (newest added first).
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Renteno.Stubs.AppApi;

public sealed partial class AppApiServer
{
    /// <summary>One catalogue title; a genre without a TMDB id is known by its name only.</summary>
    public sealed record Title(string Id, string Name, string Type, int Year, params (int? TmdbId, string Name)[] Genres);

    /// <summary>One aired episode of a series.</summary>
    public sealed record Episode(string SeriesId, string SeriesTitle, string? StillUrl);

    private readonly List<Title> _titles = new();
    private readonly List<Episode> _episodes = new();

    public void Add(Title title) { lock (_titles) _titles.Insert(0, title); }

    public void Add(Episode episode) { lock (_titles) _episodes.Insert(0, episode); }

    static partial void MapCatalogue(WebApplication app)
    {
        // The sections of a type, one per genre, each holding one page of its titles; a genre id
        // that one of them has narrows the answer to that genre.
        app.MapGet("/sections", (AppApiServer s, string type, int genre, int limit, int offset) =>
        {
            lock (s._titles)
            {
                var ofType = s._titles.Where(t => t.Type == type).ToList();
                var genres = ofType.SelectMany(t => t.Genres).Distinct().ToList();
                if (genres.Any(g => g.TmdbId == genre)) genres = genres.Where(g => g.TmdbId == genre).ToList();
                return Results.Json(new
                {
                    sections = genres.Select(g => new
                    {
                        tmdbId = g.TmdbId,
                        name = g.Name,
                        items = ofType.Where(t => t.Genres.Contains(g)).Skip(offset).Take(limit).Select(Item),
                    }),
                });
            }
        });

        app.MapGet("/latest", (AppApiServer s, string type, int limit, int offset) =>
        {
            lock (s._titles)
                return Results.Json(new { items = s._titles.Where(t => t.Type == type).Skip(offset).Take(limit).Select(Item).ToList() });
        });

        app.MapGet("/latest-episodes", (AppApiServer s, int limit, int offset) =>
        {
            lock (s._titles)
                return Results.Json(new
                {
                    items = s._episodes.Skip(offset).Take(limit).Select(e => new
                    {
                        id = e.SeriesId, title = e.SeriesTitle, stillUrl = e.StillUrl,
                    }).ToList(),
                });
        });
    }

    static object Item(Title t) => new { id = t.Id, title = t.Name, type = t.Type, year = t.Year };
}
