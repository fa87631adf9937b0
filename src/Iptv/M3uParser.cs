using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Renteno.Iptv;

/// <summary>#EXTM3U playlist reader. TiviMate style: #EXTINF lines carry
/// tvg-logo and group-title, optional #EXTVLCOPT lines carry playback headers.
/// A line after a pending #EXTINF is its URL. Groups keep playlist order.
/// Other #EXT* tags, blank lines and comments are ignored.</summary>
public static class M3uFile
{
	/// <summary>The most bytes a downloaded playlist may have: 64 MiB.</summary>
	public const int MaxList = 64 << 20;

	/// <summary>The most characters a picked file may hold once decoded: 8 Mi, as its byte limit.</summary>
	private const int MaxFile = 8 << 20;

	/// <summary>Reads the playlist text, with the report of what was wrong in it.</summary>
	public static (IptvCatalogue Catalogue, M3uReport Report) Parse(string text) => ParseFile(new StringReader(text));

	/// <summary>Reads a downloaded playlist as its bytes came.</summary>
	public static (IptvCatalogue Catalogue, M3uReport Report) Parse(ReadOnlySpan<byte> bytes) => Parse(Decode(bytes));

	/// <summary>The text of a playlist file: UTF-8 unless a byte order mark says UTF-16, the mark itself dropped.</summary>
	public static string Decode(byte[] bytes) => Decode(bytes.AsSpan());

	private static string Decode(ReadOnlySpan<byte> bytes)
	{
		if (bytes.StartsWith((ReadOnlySpan<byte>)[0xEF, 0xBB, 0xBF])) return System.Text.Encoding.UTF8.GetString(bytes[3..]);
		if (bytes.StartsWith((ReadOnlySpan<byte>)[0xFF, 0xFE])) return System.Text.Encoding.Unicode.GetString(bytes[2..]);
		if (bytes.StartsWith((ReadOnlySpan<byte>)[0xFE, 0xFF])) return System.Text.Encoding.BigEndianUnicode.GetString(bytes[2..]);
		return System.Text.Encoding.UTF8.GetString(bytes);
	}

	/// <summary>Why a picked file cannot be a playlist, or null when it can: a name with nothing
	/// or a control character in it, too much text, or text that neither starts with #EXTM3U nor
	/// holds an #EXTINF line.</summary>
	public static M3uFileError? Check(string fileName, string text)
	{
		if (string.IsNullOrWhiteSpace(fileName) || fileName.Any(char.IsControl)) return M3uFileError.BadName;
		if (text.Length > MaxFile) return M3uFileError.TooLarge;
		var head = text.TrimStart();
		if (!head.StartsWith("#EXTM3U", StringComparison.OrdinalIgnoreCase)
			&& !text.Contains("#EXTINF", StringComparison.OrdinalIgnoreCase))
			return M3uFileError.NotM3u;
		return null;
	}

	/// <summary>
	/// Captures key="value" pairs; a value cannot contain a double quote, and unquoted values are
	/// not matched.
	/// </summary>
	private static readonly Regex Attr = new(@"([A-Za-z0-9_-]+)=""([^""]*)""", RegexOptions.CultureInvariant);

	/// <summary>
	/// Line is the playlist line of the #EXTINF, so problems point at the entry rather than at its
	/// URL line.
	/// </summary>
	private sealed record Pending(string Name, string? Logo, string Group, int Line = 0);

	/// <summary>Lenient: no report is kept.</summary>
	public static IptvCatalogue Parse(TextReader reader) => Parse(reader, null);

	/// <summary>Reads the playlist and reports what was wrong with each entry:
	/// not an address, no address at all, or a signed address that will
	/// expire. Entries whose line is not an address are left out.</summary>
	public static (IptvCatalogue Catalogue, M3uReport Report) ParseFile(TextReader reader)
	{
		var report = new M3uReport();
		return (Parse(reader, report), report);
	}

	/// <summary>
	/// With a null report every URL line is kept, even one that is not an address; with a report,
	/// bad addresses are dropped and counted.
	/// </summary>
	private static IptvCatalogue Parse(TextReader reader, M3uReport? report)
	{
		var live = new Acc();
		var movies = new Acc();
		var series = new Acc();
		Pending? pending = null;
		// Shared across all three sections, so a repeated URL gets a distinct id even if it lands
		// in another kind.
		var seen = new Dictionary<string, int>(StringComparer.Ordinal);
		// Collected options wait here until the next URL line uses or drops them.
		var opts = new List<(string, string)>();
		for (var lineNo = 0; reader.ReadLine() is { } raw;)
		{
			lineNo++;
			var line = raw.Trim();
			if (line.Length == 0) continue;
			if (line.StartsWith("#EXTINF", StringComparison.OrdinalIgnoreCase))
			{
				// the previous inf never got a URL
				if (pending is { } p) report?.Problem(p.Line, p.Name, M3uProblem.MissingUrl);
				// A new #EXTINF also replaces any pending one, so only the last of two consecutive
				// infos gets the URL.
				pending = ParseInfo(line) with { Line = lineNo };
			}
			else if (line.StartsWith("#EXTGRP:", StringComparison.OrdinalIgnoreCase))
			{
				// playlists sometimes put group on its own line
				if (pending is not null && string.IsNullOrWhiteSpace(pending.Group))
					pending = pending with { Group = line[(line.IndexOf(':') + 1)..].Trim() };
			}
			else if (line.StartsWith("#EXTVLCOPT:", StringComparison.OrdinalIgnoreCase))
			{
				// headers apply to the next entry only
				if (VlcOpt(line) is { } o) opts.Add(o);
			}
			else if (!line.StartsWith('#'))
			{
				// a bare URL with no inf is named after its last path segment, pipe headers left out
				var bare = line.Split('|')[0];
				var entry = pending ?? new Pending(bare[(bare.LastIndexOf('/') + 1)..], null, "", lineNo);
				pending = null;
				if (report is not null)
				{
					var shown = string.IsNullOrWhiteSpace(entry.Name) ? line : entry.Name;
					// The opts are cleared before continue, otherwise headers from a dropped entry
					// would attach to the next one.
					if (!IsValidAddress(line))
					{
						report.Problem(entry.Line, shown, M3uProblem.BadUrl);
						opts.Clear();
						continue;
					}
					report.Added++;
					// An expiring entry is still added; it is both counted in Added and listed as
					// a problem.
					if (IsExpiring(line)) report.Problem(entry.Line, shown, M3uProblem.Expiring);
				}
				var kind = KindOf(line);
				// Anything not Live or Movie falls into series.
				var acc = kind switch { IptvKind.Live => live, IptvKind.Movie => movies, _ => series };
				acc.Add(new IptvItem(kind, StableId(line, seen),
					string.IsNullOrWhiteSpace(entry.Name) ? line : entry.Name,
					entry.Logo, entry.Group, null,
					// a pipe in the URL already carries its headers
					opts.Count == 0 || line.Contains('|') ? line : line + "|" + string.Join("&", opts.Select(o => o.Item1 + "=" + Uri.EscapeDataString(o.Item2))),
					null, null, null));
				opts.Clear();
			}
		}
		// an inf at the very end with nothing after it
		if (pending is { } e) report?.Problem(e.Line, e.Name, M3uProblem.MissingUrl);
		// The "ts" is passed unchanged to the catalogue on every parse.
		return new IptvCatalogue(live.Build(), movies.Build(), series.Build(), "ts");
	}

	private static readonly HashSet<string> Schemes = new(StringComparer.OrdinalIgnoreCase)
		{ "http", "https", "rtmp", "rtmps", "rtsp", "udp", "rtp", "mms" };

	/// <summary>The URL alone: the pipe headers are not part of it. Scheme
	/// first, then a real host for the schemes that have one.</summary>
	public static bool IsValidAddress(string line)
	{
		var cut = line.IndexOf('|');
		var raw = (cut < 0 ? line : line[..cut]).Trim();
		var scheme = raw.IndexOf("://", StringComparison.Ordinal);
		// Zero means "://" at the start with no scheme name, which is rejected as well.
		if (scheme <= 0) return false;
		var name = raw[..scheme];
		if (!Schemes.Contains(name)) return false;
		if (name.Equals("udp", StringComparison.OrdinalIgnoreCase)
			|| name.Equals("rtp", StringComparison.OrdinalIgnoreCase))
			return true;
		return Uri.TryCreate(raw, UriKind.Absolute, out var uri) && uri.Host.Length > 0;
	}

	/// <summary>Signed portal URLs expire: a play_token or mac= in the query
	/// marks an address written for one day or one box.</summary>
	public static bool IsExpiring(string line)
	{
		var cut = line.IndexOf('|');
		var head = cut < 0 ? line : line[..cut];
		var q = head.IndexOf('?');
		if (q < 0) return false;
		var query = head[(q + 1)..];
		// A fragment after the query is cut so "mac#x" still reads as key mac.
		var hash = query.IndexOf('#');
		if (hash >= 0) query = query[..hash];
		foreach (var pair in query.Split('&'))
		{
			var eq = pair.IndexOf('=');
			var key = eq < 0 ? pair : pair[..eq];
			if (key.Equals("play_token", StringComparison.OrdinalIgnoreCase)
				|| key.Equals("mac", StringComparison.OrdinalIgnoreCase))
				return true;
		}
		return false;
	}

	/// <summary>Crc32 of the URL is the same on every run, so the id survives
	/// a reload. Repeats of one address are told apart with -2, -3.</summary>
	private static string StableId(string url, Dictionary<string, int> seen)
	{
		// Crc32 gives 8 hex digits at most, without leading zeros, e.g. "m1a2b3c". Different URLs
		// can collide; the counter then suffixes them like repeats.
		var id = "m" + System.IO.Hashing.Crc32.HashToUInt32(System.Text.Encoding.UTF8.GetBytes(url))
			.ToString("x", CultureInfo.InvariantCulture);
		seen.TryGetValue(id, out var n);
		// First sight stores 1 and returns the bare id; the second returns id-2.
		seen[id] = ++n;
		return n == 1 ? id : id + "-" + n;
	}

	/// <summary>The http header options only; the rest mean nothing here.</summary>
	private static (string Header, string Value)? VlcOpt(string line)
	{
		var body = line[(line.IndexOf(':') + 1)..].Trim();
		var eq = body.IndexOf('=');
		// No '=' or an empty name before it yields no header.
		if (eq <= 0) return null;
		var name = body[..eq].Trim().ToLowerInvariant();
		var header = name switch
		{
			"http-user-agent" => "User-Agent",
			"http-referrer" or "http-referer" => "Referer",
			"http-origin" => "Origin",
			_ => null
		};
		// Surrounding quotes on the value are stripped after trimming.
		return header == null ? null : (header, body[(eq + 1)..].Trim().Trim('"'));
	}

	public static IptvKind KindOf(string url)
	{
		// the query is not part of the path
		var cut = url.IndexOf('?');
		// Lower-casing makes "/Movie/" match too.
		var path = (cut < 0 ? url : url[..cut]).ToLowerInvariant();
		if (path.Contains("/movie/", StringComparison.Ordinal)) return IptvKind.Movie;
		if (path.Contains("/series/", StringComparison.Ordinal)) return IptvKind.Series;
		return IptvKind.Live;
	}

	private static Pending ParseInfo(string line)
	{
		// attributes are after the comma that ends #EXTINF:<duration> — but a
		// quoted attribute may itself contain commas (title="A, B"), so scan
		// for the comma outside quotes rather than dividing at the first one
		var quoted = false;
		var comma = -1;
		for (var c = 0; c < line.Length; c++)
		{
			// Each double quote toggles the state, so an unbalanced quote hides every later comma
			// and the whole line becomes head.
			if (line[c] == '"') quoted = !quoted;
			else if (line[c] == ',' && !quoted) { comma = c; break; }
		}
		var head = comma >= 0 ? line[..comma] : line;
		var display = comma >= 0 ? line[(comma + 1)..].Trim() : "";
		var attrs = new Dictionary<string, string>(StringComparer.Ordinal);
		foreach (Match m in Attr.Matches(head))
			attrs[m.Groups[1].Value.ToLowerInvariant()] = m.Groups[2].Value.Trim();

		attrs.TryGetValue("tvg-name", out var tvgName);
		attrs.TryGetValue("tvg-logo", out var tvgLogo);
		attrs.TryGetValue("group-title", out var group);

		return new Pending(
			display.Length > 0 ? display : tvgName ?? "",
			tvgLogo is { Length: > 0 } l && l.StartsWith("http", StringComparison.OrdinalIgnoreCase) ? l : null,
			group ?? "");
	}

	private sealed class Acc
	{
		private readonly List<IptvItem> _items = [];
		private readonly List<string> _order = [];
		private readonly HashSet<string> _known = new(StringComparer.Ordinal);
		public void Add(IptvItem item)
		{
			_items.Add(item);
			// Categories are listed in the order their first item appeared; an empty group is a
			// category too.
			if (_known.Add(item.CategoryId)) _order.Add(item.CategoryId);
		}
		public IptvSection Build() => new(
			_order.Select(c => new IptvCategory(c, c.Length == 0 ? "—" : c)).ToList(),
			_items);
	}
}

/// <summary>One problem the reader found.</summary>
public sealed record M3uProblemRow(int Line, string Name, M3uProblem Reason);

/// <summary>What <see cref="M3uFile.ParseFile"/> found while reading:
/// the problems, and how many entries it counted.</summary>
public sealed class M3uReport
{
	/// <summary>Every problem found, in file order.</summary>
	public IReadOnlyList<M3uProblemRow> Problems => _problems;
	/// <summary>Entries kept, expiring ones included.</summary>
	public int Added { get; internal set; }
	/// <summary>Entries not kept: a bad address or none at all.</summary>
	public int Skipped { get; private set; }
	/// <summary>Entries kept whose address is signed and will stop working.</summary>
	public int Expiring { get; private set; }
	/// <summary>Every entry seen, kept or not.</summary>
	public int Entries => Added + Skipped;

	private readonly List<M3uProblemRow> _problems = [];
	internal void Problem(int line, string name, M3uProblem reason)
	{
		_problems.Add(new(line, name, reason));
		// Every non-expiring problem counts as skipped, so Entries equals kept plus dropped.
		if (reason == M3uProblem.Expiring) Expiring++;
		else Skipped++;
	}
}
