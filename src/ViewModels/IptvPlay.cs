namespace Renteno.ViewModels;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Renteno.Iptv;
using Renteno.Models;
using Renteno.Network;
using Renteno.Helpers;

/// <summary>
/// <para>
/// Playing one entry — a live channel, an episode, a film. The source walk is the one the series and
/// movies detail screens use, so a playlist with one working address still plays.
/// </para>
/// </summary>
public sealed class IptvPlay(
    IptvAccount account,
    IptvItem item,
    IptvDetails details = null,
    Task<IptvDetails> detailsTask = null)
{
    /// <summary>
    /// Starts with whatever details the caller already had; UrlAsync fills it in at most once.
    /// </summary>
    IptvDetails _details = details;

    // The details under way when the play begins. The button is reachable before the request
    // settles, and awaiting it here orders the play after the series address it carries without
    // a second round trip — the request is already in flight.
    Task<IptvDetails> _detailsTask = detailsTask;

    public IptvAccount Account { get; } = account;

    public IptvItem Item { get; private set; } = item;

    public IReadOnlyList<SeasonInfo> Seasons { get; private set; }

    public async Task<SourceWalk> ResolveAsync(int season, int episode, CancellationToken ct)
    {
        // A flat entry carries its stream; an implicit series episode and a live channel do not,
        // and each composes its own from the account.
        var url = await UrlAsync(season, episode);
        // The address may have taken a network round trip, so a cancel that came in meanwhile is
        // honoured before any stream is built.
        ct.ThrowIfCancellationRequested();
        var (address, attached) = url is not null ? IptvTarget.Split(url) : (null, new());
        // An address that is not absolute cannot be played: refused at the door.
        if (address is not null && !Uri.TryCreate(address, UriKind.Absolute, out _))
        {
            FileLog.Append("iptv.log", "an entry's address is not absolute — not played");
            address = null;
        }
        // The headers attached to the address ride along; a User-Agent of its own is kept,
        // otherwise the account's is used.
        var stream = address is null ? null : new SourceStream
        {
            Url = address,
            Urls = [address],
            Headers = new(attached, StringComparer.OrdinalIgnoreCase)
            {
                ["User-Agent"] = attached.GetValueOrDefault("User-Agent") ?? IptvRepository.UserAgent,
            },
        };
        // The source walk carries exactly one stream, or none when nothing can be played.
        return new(new(), stream, -1);
    }

    /// <summary>
    /// <para>
    /// The address of the one entry this play carries — composed straight away for a flat entry,
    /// resolved off the series playlist for an episode of one. Null when there is nothing to play.
    /// </para>
    /// <para>
    /// An entry of a playlist account that carries no address of its own resolves into the full
    /// playlist first, where the entry of the same id replaces the opened one before its address
    /// is composed.
    /// </para>
    /// </summary>
    async Task<string> UrlAsync(int season, int episode)
    {
        // Playlist accounts and ids starting with 'm' load the whole playlist to find the entry's
        // address. A failed load means nothing plays, while an entry missing from the playlist
        // keeps the opened one.
        if (Item.Url is null
            && (Account is M3uAccount or M3uFileAccount || Item.Id.StartsWith('m')))
        {
            try
            {
                var playlist = await IptvRepository.LoadImplicitAsync(Account);
                var resolved = playlist.Section(Item.Kind).Items
                    .FirstOrDefault(i => i.Id == Item.Id);
                if (resolved is not null) Item = resolved;
            }
            catch (IptvException)
            {
                return null;
            }
        }
        if (Item.Url is not null) return Item.Url;
        if (Item.Kind != IptvKind.Series) return IptvRepository.StreamUrl(Account, Item, "ts");
        if (Account is not XtreamAccount x) return null;
        // Settled once: the detail view normally installed its result already, and a fetch begun
        // here starts on first need rather than unconditionally.
        if (_details is null && _detailsTask is not null)
        {
            var awaited = await _detailsTask;
            _detailsTask = null;
            // The Empty sentinel counts as no result, so a fresh request is made below.
            if (awaited is not null && !ReferenceEquals(awaited, IptvDetails.Empty)) _details = awaited;
        }
        _details ??= await IptvRepository.DetailsAsync(Account, Item);
        if (_details is null) return null;
        // Seasons are computed once from the first details and are not refreshed by later
        // episodes.
        Seasons ??= IptvCards.ToTitleDetail(Account, Item, _details).Seasons;
        // An episode absent from the details gives null rather than a guessed address.
        return _details.Episode(season, episode) is { } e
            ? IptvRepository.EpisodeUrl(x, e)
            : null;
    }
}
