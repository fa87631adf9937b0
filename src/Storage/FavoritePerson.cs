using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using Renteno.Config;

namespace Renteno.Storage;

/// A person the user chose to follow, carried in the JSON that goes to the backend: the
/// backend keys its cached `PersonRecord`s by this id, so it has to be TMDB's.
///
/// The name and image are stored so a person can be drawn in the picker and under a title
/// from disk alone: the demography is only re-read from the backend, not re-downloaded,
/// when it changes.
public sealed record FavoritePerson(
    [property: JsonPropertyName("personId")] int PersonId,
    [property: JsonPropertyName("name")] string Name,
    [property: JsonPropertyName("profileUrl")] string ProfileUrl);

/// <summary>
/// The rule the single click on a person runs, dependency-free so it is unit-testable.
/// </summary>
/// <remarks>
/// One rank list, not a "make it most important" control left over from the multi-person
/// layout: the first person is the one the library backdrops and row headlines follow, and
/// the silhouette: so moving someone is moving the rank, and the whole store has a single
/// meaning.
/// </remarks>
public static class FavoritePeopleRules
{
    /// <param name="list">the stored list, best match first</param>
    /// <param name="person">the person the user clicked</param>
    /// <returns>
    /// The list with the person following the rule: a follower is removed (wherever they
    /// are ranked), a stranger is put at the top, ahead of every person already chosen.
    /// </returns>
    public static List<FavoritePerson> Toggled(
        IReadOnlyList<FavoritePerson> list, FavoritePerson person) =>
        list.Any(p => p.PersonId == person.PersonId)
            ? [.. list.Where(p => p.PersonId != person.PersonId)]
            : [person, .. list];

    /// <summary>Drops one person wherever they are ranked: the double click.</summary>
    public static List<FavoritePerson> Removed(
        IReadOnlyList<FavoritePerson> list, int personId) =>
        [.. list.Where(p => p.PersonId != personId)];

    /// <summary>
    /// Turns the stored JSON into the working models, keeping the stored order.
    /// </summary>
    /// <remarks>
    /// Tolerant on purpose: a missing (null), empty, or malformed file reads as no people
    /// followed, so a damaged file never takes the library down with it; and a duplicate
    /// id or a blank name is discarded, so one entry is enough to decide membership.
    /// </remarks>
    public static List<FavoritePerson> Decode(string json)
    {
        if (string.IsNullOrWhiteSpace(json))
            return [];
        // A null result from the deserializer, as for a file holding only "null", reads as an
        // empty list rather than failing.
        List<FavoritePerson> decoded;
        try
        {
            // Only a JsonException is caught here, so a file that is valid JSON of the wrong shape
            // still reads as no people followed.
            decoded = JsonSerializer.Deserialize<List<FavoritePerson>>(json) ?? [];
        }
        catch (JsonException)
        {
            return [];
        }
        var seen = new HashSet<int>();
        // OfType drops null array entries. The filter also keeps only positive ids with a
        // non-blank name, and seen.Add lets the first entry per id win. For example, ids 5, 5, 0
        // and 7 decode to 5 and 7, in that order.
        return [.. decoded.OfType<FavoritePerson>()
            .Where(p => p.PersonId > 0 && !string.IsNullOrWhiteSpace(p.Name) && seen.Add(p.PersonId))];
    }

    /// Turns the models into the JSON the store persists.
    public static string Encode(IReadOnlyList<FavoritePerson> list) => JsonSerializer.Serialize(list);
}

/// <summary>
/// The favourite people, kept the way the time-left and language preferences are: a plain
/// settings file in the data folder, so no database, migration, or vendored schema.
/// </summary>
/// <remarks>
/// Read through once, then kept hot: `All` is asked for on almost every row change, so
/// parsing the file per call would be waste. The file is tiny and written rarely.
/// </remarks>
public static class FavoritePeopleStore
{
    const string LogFile = "storage.log";
    const string FileName = "favorite_people.json";

    /// <summary>
    /// Stays null until the first read of All, so the file is parsed at most once per run; Commit
    /// replaces it without reading the file back.
    /// </summary>
    static List<FavoritePerson> _all;

    /// Every followed person, in the order the user set them.
    public static IReadOnlyList<FavoritePerson> All => _all ??= FavoritePeopleRules.Decode(Read());

    /// True if this person is followed.
    public static bool Contains(int personId) => All.Any(p => p.PersonId == personId);

    /// One single click: apply the rule and save.
    public static void Toggle(FavoritePerson person) => Commit(FavoritePeopleRules.Toggled(All, person));

    /// The double click, no confirmation.
    public static void Remove(int personId)
    {
        // An id that is not followed neither writes the file nor raises Changed.
        if (!Contains(personId))
            return;
        Commit(FavoritePeopleRules.Removed(All, personId));
    }

    static void Commit(List<FavoritePerson> next)
    {
        // Memory is updated before the write, so a failed write still leaves this session showing
        // the change.
        _all = next;
        string file = Path.Combine(AppConfig.DataDir, FileName);
        try
        {
            // The file is written whole to a temp file and then moved over the real one, so an
            // interrupted write leaves the old file intact rather than a half-written one.
            string tmp = file + ".tmp";
            File.WriteAllText(tmp, FavoritePeopleRules.Encode(next));
            File.Move(tmp, file, overwrite: true);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            // The in-memory value is already right; only the next launch loses this change.
            Helpers.FileLog.Append(LogFile, $"favorite_people.json write failed, the change lasts this session only: {ex.Message}");
        }
        // Raised even when the write failed, because the in-memory list has already changed.
        Changed?.Invoke();
    }

    static string Read()
    {
        try
        {
            string file = Path.Combine(AppConfig.DataDir, FileName);
            // A missing file gives null, which Decode turns into an empty list.
            return File.Exists(file) ? File.ReadAllText(file) : null;
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            Helpers.FileLog.Append(LogFile, $"favorite_people.json read failed, starting with no favourite actors: {ex.Message}");
            return null;
        }
    }

    /// Raised after every save, so the library repaints and repulls its picks.
    public static event Action Changed;
}
