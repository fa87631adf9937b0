using System.IO;

namespace Renteno.Iptv;

/// <summary>
/// Byte format of the on-disk catalogue cache. Layout: magic, version, then a header (account key, load timestamp,
/// protected flag) and a body. Multi-byte values are little-endian, as <see cref="BinaryWriter"/> writes them.
/// </summary>
public static class IptvCatalogueFile
{
    /// <summary>
    /// Signature bytes a cache file opens with.
    /// </summary>
    private static readonly byte[] Magic = "RTIC"u8.ToArray();

    /// <summary>
    /// Format revision. Bumped, not patched in place, the day a field is added.
    /// </summary>
    public const int Version = 1;

    /// <summary>
    /// Written after the last record so a file cut short half way through fails to read
    /// instead of reading as a smaller, wrong catalogue.
    /// </summary>
    private const int EndMarker = 0x21444E45;

    /// <summary>
    /// Up-front collection sizing is capped at this - the field is a count off disk, and a bit flip must cost a failed
    /// read, not an OutOfMemory.
    /// </summary>
    private const int CapacityCap = 1 << 18;

    /// <summary>
    /// Whether any item in <paramref name="c"/>, in any of its three sections, carries a url.
    /// </summary>
    public static bool CarriesAddresses(IptvCatalogue c) =>
        c.Live.Items.Any(i => i.Url is not null) || c.Movies.Items.Any(i => i.Url is not null) || c.Series.Items.Any(i => i.Url is not null);

    /// <summary>
    /// Writes the framing half - magic, version, then the header.
    /// </summary>
    public static void WriteHeader(BinaryWriter w, Header h)
    {
        w.Write(Magic);
        w.Write(Version);
        w.Write(h.Key);
        w.Write(h.LoadedAtMs);
        w.Write((byte)(h.Protected ? 1 : 0));
    }

    /// <summary>
    /// Reads the framing half. Null when <paramref name="r"/> is not a cache file at all, or one written at a revision
    /// this build does not understand.
    /// </summary>
    public static Header? ReadHeader(BinaryReader r)
    {
        // A stream shorter than the magic yields fewer bytes, which fails this comparison and
        // counts as a miss instead of throwing.
        if (!r.ReadBytes(Magic.Length).AsSpan().SequenceEqual(Magic))
        {
            return null;
        }

        // Any other revision, older or newer, is a miss rather than an attempt to read fields laid
        // out differently.
        if (r.ReadInt32() != Version)
        {
            return null;
        }

        var key = r.ReadString();
        var loadedAtMs = r.ReadInt64();
        var flag = r.ReadByte();

        // A flag byte we never write means this is not one of ours - a cache miss.
        return flag <= 1 ? new Header(key, loadedAtMs, flag == 1) : null;
    }

    /// <summary>
    /// Body flag bits - which optional fields a record carries.
    /// </summary>
    private const byte HasIcon = 1, HasExt = 2, HasUrl = 4, HasRating = 8, HasYear = 16, HasGenre = 32;

    /// <summary>
    /// Writes the three sections, with category ids and extensions stored once in a string table and referenced
    /// by index from each item.
    /// </summary>
    public static void WriteBody(BinaryWriter w, IptvCatalogue c)
    {
        w.Write(c.LiveExt);
        // Category ids and extensions repeat across thousands of items; each distinct string is
        // stored once and items carry its index, e.g. 5000 items in 20 categories write 20 strings
        // plus 5000 small integers.
        var table = new List<string>();
        // Ordinal, so strings differing only in case or culture rules get separate slots and read
        // back exactly as written.
        var index = new Dictionary<string, int>(StringComparer.Ordinal);
        int Intern(string v)
        {
            if (!index.TryGetValue(v, out var v0))
            {
                v0 = table.Count;
                table.Add(v);
                index[v] = v0;
            }

            return v0;
        }

        // The table is filled in a first pass over all three sections so it can be written in full
        // before any item refers into it.
        foreach (var d in new[] { c.Live, c.Movies, c.Series })
        {
            foreach (var u in d.Items)
            {
                Intern(u.CategoryId);
                if (u.Ext is { } e)
                {
                    Intern(e);
                }
            }
        }

        // Counts are 7-bit encoded: a count under 128 takes one byte instead of four.
        w.Write7BitEncodedInt(table.Count);
        foreach (var h in table)
        {
            w.Write(h);
        }

        // Sections go out in live, movies, series order; ReadBody rebuilds them by position, so
        // this order must match it.
        foreach (var i in new[] { c.Live, c.Movies, c.Series })
        {
            w.Write7BitEncodedInt(i.Categories.Count);
            foreach (var l in i.Categories)
            {
                w.Write(l.Id);
                w.Write(l.Name);
            }

            w.Write7BitEncodedInt(i.Items.Count);
            foreach (var m in i.Items)
            {
                w.Write((byte)m.Kind);
                w.Write(m.Id);
                w.Write(m.Name);
                // Every CategoryId was interned above, so this lookup cannot miss.
                w.Write7BitEncodedInt(index[m.CategoryId]);
                // The flag byte tells the reader which of the optional fields follow, and they
                // must be written in bit order, icon through genre, as ReadBody expects.
                var flags = (byte)((m.Icon is null ? 0 : HasIcon) | (m.Ext is null ? 0 : HasExt) | (m.Url is null ? 0 : HasUrl) |
                                   (m.Rating is null ? 0 : HasRating) | (m.Year is null ? 0 : HasYear) | (m.Genre is null ? 0 : HasGenre));
                w.Write(flags);
                if (m.Icon is { } s)
                {
                    w.Write(s);
                }

                if (m.Ext is { } t)
                {
                    w.Write7BitEncodedInt(index[t]);
                }

                if (m.Url is { } u)
                {
                    w.Write(u);
                }

                if (m.Rating is { } r)
                {
                    w.Write(r);
                }

                if (m.Year is { } y)
                {
                    w.Write(y);
                }

                if (m.Genre is { } g)
                {
                    w.Write(g);
                }
            }
        }

        // Stays last so a file truncated anywhere inside the body fails the final check in
        // ReadBody.
        w.Write(EndMarker);
    }

    /// <summary>
    /// Reads a body back. Throws <see cref="InvalidDataException"/> on anything that does not match the format.
    /// </summary>
    public static IptvCatalogue ReadBody(BinaryReader r)
    {
        var liveExt = r.ReadString();
        var tn = r.Read7BitEncodedInt();
        // A negative count can only come from damaged bytes, since the writer writes List.Count.
        if (tn < 0)
        {
            throw new InvalidDataException("table");
        }

        // The capacity is only a hint; a count above the cap still reads every entry, growing the
        // list as it goes.
        var table = new List<string>(Math.Min(tn, CapacityCap));

        string FromTable(int i)
        {
            // The uint cast folds the negative check into one comparison: -1 becomes 4294967295
            // and fails it.
            if ((uint)i >= (uint)table.Count)
            {
                throw new InvalidDataException("index");
            }

            return table[i];
        }

        for (var n = 0; n < tn; n++)
        {
            table.Add(r.ReadString());
        }

        var sections = new IptvSection[3];
        for (var s = 0; s < 3; s++)
        {
            var cn = r.Read7BitEncodedInt();
            if (cn < 0)
            {
                throw new InvalidDataException("categories");
            }

            var cats = new List<IptvCategory>(Math.Min(cn, CapacityCap));
            for (var a = 0; a < cn; a++)
            {
                cats.Add(new IptvCategory(r.ReadString(), r.ReadString()));
            }

            var ni = r.Read7BitEncodedInt();
            if (ni < 0)
            {
                throw new InvalidDataException("items");
            }

            var items = new List<IptvItem>(Math.Min(ni, CapacityCap));
            for (var a = 0; a < ni; a++)
            {
                var kind = (IptvKind)r.ReadByte();
                // Rejects any byte above the last defined kind, since the cast alone accepts any
                // value.
                if ((byte)kind > (byte)IptvKind.Series)
                {
                    throw new InvalidDataException("kind");
                }

                var id = r.ReadString();
                var name = r.ReadString();
                var cat = FromTable(r.Read7BitEncodedInt());
                var flags = r.ReadByte();
                // Optional fields are read in the same fixed order they are written; unknown
                // higher flag bits are ignored.
                var icon = (flags & HasIcon) != 0 ? r.ReadString() : null;
                var ext = (flags & HasExt) != 0 ? FromTable(r.Read7BitEncodedInt()) : null;
                var url = (flags & HasUrl) != 0 ? r.ReadString() : null;
                var rt = (flags & HasRating) != 0 ? r.ReadString() : null;
                var yr = (flags & HasYear) != 0 ? r.ReadString() : null;
                var gn = (flags & HasGenre) != 0 ? r.ReadString() : null;
                items.Add(new IptvItem(kind, id, name, icon, cat, ext, url, rt, yr, gn));
            }

            sections[s] = new IptvSection(cats, items);
        }

        // A body that parsed yet ends without the marker is treated as corrupt rather than
        // returned.
        if (r.ReadInt32() != EndMarker)
        {
            throw new InvalidDataException("end");
        }

        return new IptvCatalogue(sections[0], sections[1], sections[2], liveExt);
    }

    /// <summary>
    /// Header of a cache file.
    /// </summary>
    /// <param name="Key">The account key this catalogue was fetched for.</param>
    /// <param name="LoadedAtMs">When the fetch finished, in milliseconds.</param>
    /// <param name="Protected">The protected flag; files with it set are not read back by <see cref="Read"/>.</param>
    public sealed record Header(string Key, long LoadedAtMs, bool Protected);

    /// <summary>
    /// Writes <paramref name="c"/> behind a header of its own. Header.Protected is always written false here.
    /// </summary>
    public static void Write(Stream stream, Header header, IptvCatalogue c)
    {
        using var w = new BinaryWriter(stream, System.Text.Encoding.UTF8, true);
        // The header's Protected value is dropped in favour of false, so whatever the caller
        // passes, the file reads back through Read.
        WriteHeader(w, header with { Protected = false });
        WriteBody(w, c);
    }

    /// <summary>
    /// Reads both halves back. Null for a file that is not one of ours, too new, or marked protected; actual
    /// corruption past the header still throws out of <see cref="ReadBody"/>.
    /// </summary>
    public static (Header, IptvCatalogue)? Read(Stream stream)
    {
        using var r = new BinaryReader(stream, System.Text.Encoding.UTF8, true);
        var h = ReadHeader(r);
        // A protected header stops the read before the body is touched, so such a file comes back
        // as a miss rather than a catalogue.
        return h is null || h.Protected ? null : (h, ReadBody(r));
    }
}
