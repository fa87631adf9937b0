using System;
using System.Collections.Generic;

namespace Renteno.Iptv;

/// <summary>Splits "url|Header=value&amp;Header=value" into the url the player opens
/// and the headers to send with it. Only four header names are kept.</summary>
public static class IptvTarget
{
	public static (string Url, Dictionary<string, string> Headers) Split(string raw)
	{
		var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		var cut = raw.IndexOf('|');
		if (cut < 0) return (raw, headers);
		// Values are unescaped here, matching the EscapeDataString used when the parser appended
		// them.
		foreach (var pair in raw[(cut + 1)..].Split('&'))
		{
			var eq = pair.IndexOf('=');
			// Pairs without a name are ignored rather than failing.
			if (eq <= 0) continue;
			var name = Uri.UnescapeDataString(pair[..eq]).Trim().ToLowerInvariant();
			var value = Uri.UnescapeDataString(pair[(eq + 1)..]).Trim();
			var header = name switch
			{
				"user-agent" or "http-user-agent" => "User-Agent",
				"referer" or "referrer" or "http-referrer" or "http-referer" => "Referer",
				"origin" or "http-origin" => "Origin",
				"cookie" or "http-cookie" => "Cookie",
				_ => null
			};
			// A later duplicate of the same header replaces the earlier one.
			if (header != null) headers[header] = value;
		}
		// The url returned never includes the pipe or anything after it.
		return (raw[..cut], headers);
	}
}
