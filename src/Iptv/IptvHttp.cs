namespace Renteno.Iptv;

/// <summary>
/// Tells a web page from a provider's answer. A provider that is down, a captive portal or a
/// wrong address answers with a page where a list or a playlist was expected.
/// </summary>
public static class IptvHttp
{
    /// <summary>Whether the answer's media type is a web page.</summary>
    public static bool IsHtml(string? mediaType) =>
        string.Equals(mediaType, "text/html", StringComparison.OrdinalIgnoreCase)
        || string.Equals(mediaType, "application/xhtml+xml", StringComparison.OrdinalIgnoreCase);

    /// <summary>Whether the text starts, after blanks, like a web page.</summary>
    public static bool BodyIsHtml(string body)
    {
        var head = body.AsSpan().TrimStart().TrimStart('\uFEFF');
        return head.StartsWith("<!doctype html", StringComparison.OrdinalIgnoreCase)
            || head.StartsWith("<html", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>The same test on the first bytes of an answer, read as ASCII after a UTF-8 byte order mark.</summary>
    public static bool BodyIsHtml(ReadOnlySpan<byte> body)
    {
        if (body.StartsWith("\uFEFF"u8)) body = body[3..];
        body = body.TrimStart(" \t\r\n"u8);
        var head = System.Text.Encoding.ASCII.GetString(body[..Math.Min(body.Length, 16)]);
        return BodyIsHtml(head);
    }
}
