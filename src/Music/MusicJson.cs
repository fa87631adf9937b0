using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace Renteno.Music;

// Strict parse of /app/music/{home,channels/:handle,play/:id}. Unknown *fields* are
// ignored (additive drift), but duplicate ids and wrong-id rows drop before they
// become selected/queued playback state.
public static class MusicJson
{
    public static MusicSections? ParseSections(string json)
    {
        try
        {
            using var doc = JsonDocument.Parse(json);
            var root = doc.RootElement;
            // Non-object roots such as arrays or strings are treated like malformed JSON.
            if (root.ValueKind != JsonValueKind.Object) return null;
            var latest = Items(root, "latest");
            var sections = new List<MusicRow>();
            if (root.TryGetProperty("sections", out var s) && s.ValueKind == JsonValueKind.Array)
                foreach (var r in s.EnumerateArray())
                {
                    if (r.ValueKind != JsonValueKind.Object) continue;
                    var ch = Channel(r);
                    // A row whose items all drop is omitted as well, so no empty row reaches the
                    // UI.
                    if (ch is null) continue; // a row without a channel has nowhere to route
                    var items = Items(r, "items");
                    if (items.Count > 0) sections.Add(new MusicRow(ch, items));
                }
            return new MusicSections(latest, sections);
        }
        catch (JsonException) { return null; }
    }

    public static List<MusicItem>? ParseHero(string json)
    {
        try
        {
            using var doc = JsonDocument.Parse(json);
            var root = doc.RootElement;
            // Hero accepts either a bare array or an object wrapping it in "items".
            if (root.ValueKind == JsonValueKind.Array) return ItemsOf(root);
            if (root.ValueKind == JsonValueKind.Object) return Items(root, "items");
            return null;
        }
        catch (JsonException) { return null; }
    }

    /// <summary>Null when the url is absent or the JSON is malformed.</summary>
    public static MusicPlay? ParsePlay(string json)
    {
        try
        {
            using var doc = JsonDocument.Parse(json);
            var root = doc.RootElement;
            if (root.ValueKind != JsonValueKind.Object) return null;
            var url = Str(root, "url");
            // An empty url counts as absent, so no MusicPlay ever carries an empty stream url.
            if (url is null || url.Length == 0) return null;
            var files = new List<MusicFile>();
            // Qualities are optional; a play with no usable entries still returns with an empty
            // ladder.
            if (root.TryGetProperty("qualities", out var qs) && qs.ValueKind == JsonValueKind.Array)
                foreach (var f in qs.EnumerateArray())
                    if (f.ValueKind == JsonValueKind.Object && f.TryGetProperty("height", out var h)
                        && h.ValueKind == JsonValueKind.Number && h.TryGetInt32(out var height) && height > 0 && Str(f, "url") is { Length: > 0 } u)
                        files.Add(new MusicFile(height, u));
            // Highest → lowest, one per height (the first wins the duplicate).
            var ladder = files.GroupBy(f => f.Height).Select(g => g.First()).OrderByDescending(f => f.Height).ToList();
            // Example: heights 720, 1080, 720 give a ladder of 1080 then the first 720.
            return new MusicPlay(url, ladder);
        }
        catch (JsonException) { return null; }
    }

    /// <summary>
    /// A missing or non-array property passes a default element, which ItemsOf turns into an empty
    /// list.
    /// </summary>
    private static List<MusicItem> Items(JsonElement parent, string name)
        => ItemsOf(parent.TryGetProperty(name, out var a) && a.ValueKind == JsonValueKind.Array ? a : default);

    // id is the only field without which a tile can't navigate; a row without it drops,
    // the rest of the list survives.
    private static List<MusicItem> ItemsOf(JsonElement arr)
    {
        var list = new List<MusicItem>();
        if (arr.ValueKind == JsonValueKind.Array)
            foreach (var e in arr.EnumerateArray())
            {
                var item = Item(e);
                // Duplicate ids keep the first occurrence; the check is linear per item, so cost
                // grows quadratically with list length.
                if (item is not null && list.All(i => i.Id != item.Id)) list.Add(item);
            }
        return list;
    }

    private static MusicItem? Item(JsonElement e)
    {
        if (e.ValueKind != JsonValueKind.Object) return null;
        var id = Str(e, "id");
        // Ids failing MusicRules.IsMusicId drop here, before they can be selected or queued.
        if (id is null || !Renteno.Music.MusicRules.IsMusicId(id)) return null;
        return new MusicItem(id,
            Str(e, "title") ?? "", Channel(e) ?? new MusicChannel("", ""),
            e.TryGetProperty("durationSec", out var d) && d.ValueKind == JsonValueKind.Number && d.TryGetInt32(out var n) ? n : 0,
            Str(e, "poster"), Str(e, "backdrop"),
            e.TryGetProperty("fourK", out var k) && k.ValueKind == JsonValueKind.True);
    }

    /// <summary>Route key is the channel's handle; Name is display-only and falls back to the handle.</summary>
    private static MusicChannel? Channel(JsonElement parent)
    {
        // A channel without a non-empty handle has no route key, so the whole channel is null.
        if (!(parent.TryGetProperty("channel", out var c) && c.ValueKind == JsonValueKind.Object
              && Str(c, "handle") is { Length: > 0 } handle)) return null;
        return new MusicChannel(handle, Str(c, "name") is { Length: > 0 } name ? name : handle);
    }

    private static string? Str(JsonElement e, string name)
        => e.TryGetProperty(name, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null;
}
