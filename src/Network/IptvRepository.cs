/*
 * Loads and caches the IPTV catalogue for one account at a time. It tries memory first, then the
 * on-disk store, then the network: the Xtream player API with an M3U fallback, an M3U URL, or
 * inline M3U content. One cached entry, one pending first read and one pending network load are
 * shared under Gate, so concurrent callers for the same account get the same task. A generation
 * counter, bumped by Forget, stops tasks that were already running from publishing their results.
 * Changed is raised outside the lock whenever the cache or refresh state moves.
 */
using System;
using System.Buffers;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Renteno.Config;
using Renteno.Helpers;
using Renteno.Iptv;
using Renteno.Storage;

namespace Renteno.Network;

public static class IptvRepository
{
	internal const string LogFile = "iptv.log";
	static readonly TimeSpan LoadTimeout = TimeSpan.FromSeconds(120);
	/// <summary>
	/// One client is shared by every request, with a 15 s connect limit and a 60 s per-request
	/// limit; each whole load also gets its own 120 s token from LoadTimeout.
	/// </summary>
	static readonly HttpClient Http = new(new SocketsHttpHandler { ConnectTimeout = TimeSpan.FromSeconds(15), AutomaticDecompression = DecompressionMethods.All }) { Timeout = TimeSpan.FromSeconds(60) };
	static readonly object Gate = new();
	/// <summary>
	/// LoadedAt is in Unix milliseconds, like NowMs.
	/// </summary>
	static (IptvAccount Account, IptvCatalogue Catalogue, long LoadedAt)? _cached;
	static (IptvAccount Account, Task<IptvCatalogue> Task)? _firstRead;
	static (IptvAccount Account, Task<IptvCatalogue> Task)? _network;
	/// <summary>
	/// Tasks capture this at start and write _cached, _implicitFailure or the store only while it
	/// is unchanged.
	/// </summary>
	static int _generation;
	static long _lastAutoAttemptMs;
	/// <summary>
	/// Set when a first read found nothing stored and the network load failed; LoadImplicitAsync
	/// then fails fast for ImplicitRetry.
	/// </summary>
	static (IptvAccount Account, long At)? _implicitFailure;
	static readonly TimeSpan ImplicitRetry = TimeSpan.FromMinutes(10);

	public static event Action? Changed;
	public static string UserAgent => "Renteno/" + AppConfig.AppVersion;

	static long NowMs => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

	/// <summary>
	/// Accounts that differ only in Name count as the same account, so renaming one keeps its cache
	/// and in-flight tasks.
	/// </summary>
	static bool Same(IptvAccount a, IptvAccount b) => a == b || a with { Name = null } == b with { Name = null };

	public static IptvCatalogue? CachedFor(IptvAccount account)
	{
		lock (Gate)
			return _cached is var (acc, cat, _) && Same(acc, account) ? cat : null;
	}

	public static bool IsRefreshing(IptvAccount account)
	{
		lock (Gate)
			return _network is { } n && Same(n.Account, account);
	}

	static IptvFailure? _refreshFailure;
	public static IptvFailure? RefreshFailure { get { lock (Gate) return _refreshFailure; } }

	public static DateTimeOffset? UpdatedAt(IptvAccount account)
	{
		long? ms;
		lock (Gate)
			ms = _cached is var (acc, _, at) && Same(acc, account) ? at : null;
		// Falls back to the stored catalogue's timestamp when memory holds another account or
		// nothing.
		ms ??= IptvCatalogueStore.LoadedAt(account);
		return ms is { } m ? DateTimeOffset.FromUnixTimeMilliseconds(m) : null;
	}

	/// <summary>
	/// Pending tasks keep running after this, but the bumped generation keeps their results out of
	/// _cached and the store callbacks.
	/// </summary>
	public static void Forget(bool deleteStored = false)
	{
		lock (Gate) { _cached = null; _firstRead = null; _network = null; _generation++; _lastAutoAttemptMs = 0; _refreshFailure = null; _implicitFailure = null; }
		if (deleteStored)
			IptvCatalogueStore.DeleteAll();
		Changed?.Invoke();
	}

	/// <summary>
	/// With reload set, memory and store are skipped and the call joins or starts a network load.
	/// Otherwise a memory hit is returned and may trigger a background refresh, while a miss shares
	/// or starts one first read.
	/// </summary>
	public static Task<IptvCatalogue> LoadAsync(IptvAccount account, bool reload = false)
	{
		if (reload)
			return NetworkLoad(account);
		Task<IptvCatalogue> t;
		lock (Gate)
		{
			if (_cached is var (acc, cat, _) && Same(acc, account))
				t = Task.FromResult(cat);
			else if (_firstRead is { } r && Same(r.Account, account))
				return r.Task;
			else
			{
				var gen = _generation;
				t = Task.Run(() => FirstReadAsync(account, gen));
				// Recorded before returning so a concurrent call for the same account returns this
				// task instead of starting another.
				_firstRead = (account, t);
				return t;
			}
		}
		MaybeRefresh(account);
		return t;
	}

	/// <summary>
	/// Leaves the shared state untouched: on a miss in memory and the store, it loads directly
	/// without deduplication and never sets _cached.
	/// </summary>
	public static async Task<IptvCatalogue> PeekAsync(IptvAccount account)
	{
		var mem = CachedFor(account);
		if (mem is not null)
			return mem;
		await PoolHop.Now;
		if (IptvCatalogueStore.Read(account) is var (stored, _))
			return stored;
		using var cts = new CancellationTokenSource(LoadTimeout);
		var cat = account switch
		{
			XtreamAccount x => await LoadXtreamWithFallbackAsync(x, cts.Token).ConfigureAwait(false),
			M3uAccount m => await LoadM3uAsync(m.Url, cts.Token).ConfigureAwait(false),
			M3uFileAccount f => M3uFile.Parse(f.Content).Catalogue,
			_ => throw new IptvException(IptvFailure.Network),
		};
		if (cat.IsEmpty)
			throw new IptvException(IptvFailure.Empty);
		var id = IptvAccountList.Id(account);
		// The write is given a check that the account's Id is still among IptvStore.Accounts.
		IptvCatalogueStore.Write(account, cat, NowMs, () => IptvStore.Accounts.Any(a => IptvAccountList.Id(a) == id));
		return cat;
	}

	public static Task<IptvCatalogue> LoadImplicitAsync(IptvAccount account)
	{
		lock (Gate)
		{
			// Fails fast only when memory lacks the account, a failure for it is under 10 minutes
			// old and no first read for it is pending. For example, a failure at minute 0 makes a
			// call at minute 5 fail at once, while one at minute 11 goes through LoadAsync.
			if (_cached is not { Account: var cached } || !Same(cached, account))
				if (_implicitFailure is { Account: var failed, At: var at } && Same(failed, account) && NowMs - at < (long)ImplicitRetry.TotalMilliseconds &&
					(_firstRead is not { } r || !Same(r.Account, account)))
					return Task.FromException<IptvCatalogue>(new IptvException(IptvFailure.Network));
		}
		return LoadAsync(account);
	}

	/// <summary>
	/// Unlike the silent refresh, a failure here is kept in RefreshFailure and announced; the next
	/// successful load clears it. Exceptions other than IptvException propagate.
	/// </summary>
	public static async Task RefreshAsync(IptvAccount account)
	{
		try
		{
			await NetworkLoad(account).ConfigureAwait(false);
		}
		catch (IptvException ex)
		{
			lock (Gate)
				_refreshFailure = ex.Failure;
			Changed?.Invoke();
		}
	}

	public static void MaybeRefresh(IptvAccount account)
	{
		// Starts a refresh only for the account held in memory, only when IptvRefreshRule says it
		// is due, and only if no network load for it is pending.
		lock (Gate)
			if (_cached is var (acc, _, at) && Same(acc, account))
			{
				var now = NowMs;
				if (!IptvRefreshRule.Due(account, at, _lastAutoAttemptMs, now))
					return;
				if (_network is { } n && Same(n.Account, account))
					return;
				// Stamped inside the lock so concurrent callers do not both start a refresh.
				_lastAutoAttemptMs = now;
			}
			else
				return;
		_ = RefreshSilentlyAsync(account);
	}

	public static void KeepFresh(IptvAccount account)
	{
		if (CachedFor(account) is not null)
		{
			MaybeRefresh(account);
			return;
		}
		// Inline file content has no remote source to refresh from.
		if (account is M3uFileAccount)
			return;
		_ = Task.Run(() =>
		{
			// Passes 0 as the last attempt, so only the stored timestamp decides whether a load is
			// due.
			if (IptvCatalogueStore.LoadedAt(account) is not { } at || !IptvRefreshRule.Due(account, at, 0, NowMs))
				return;
			// Reading t.Exception marks a failed load as observed, so the fire-and-forget task
			// leaves no unobserved exception.
			_ = LoadImplicitAsync(account).ContinueWith(static t => t.Exception, TaskContinuationOptions.OnlyOnFaulted);
		});
	}

	static async Task RefreshSilentlyAsync(IptvAccount account)
	{
		await PoolHop.Now;
		try
		{
			// Failures are logged by LoadNetworkCoreAsync but are not recorded in RefreshFailure.
			await NetworkLoad(account).ConfigureAwait(false);
		}
		catch (IptvException)
		{
		}
	}

	static async Task<IptvCatalogue> FirstReadAsync(IptvAccount account, int gen)
	{
		try
		{
			// The stored copy is returned even after a Forget; it is published, announced and
			// checked for refresh only while the generation is unchanged.
			if (IptvCatalogueStore.Read(account) is var (saved, at))
			{
				var won = false;
				lock (Gate)
					if (gen == _generation)
					{
						_cached = (account, saved, at);
						won = true;
					}
				if (won)
				{
					Changed?.Invoke();
					MaybeRefresh(account);
				}
				return saved;
			}
			try
			{
				// Only reached when nothing is stored for the account.
				var loaded = await NetworkLoad(account).ConfigureAwait(false);
				lock (Gate) _implicitFailure = null;
				return loaded;
			}
			catch (IptvException)
			{
				lock (Gate)
					if (gen == _generation)
						_implicitFailure = (account, NowMs);
				throw;
			}
		}
		finally
		{
			// Cleared only if the slot still belongs to this account and generation, so a first
			// read started for another account or after Forget stays in place.
			lock (Gate)
				if (_firstRead is { Account: var a } && Same(a, account) && gen == _generation)
					_firstRead = null;
		}
	}

	static Task<IptvCatalogue> NetworkLoad(IptvAccount account)
	{
		Task<IptvCatalogue> task;
		lock (Gate)
		{
			// A second call for the same account, even one with reload set, gets the pending task.
			// A call for another account replaces the slot.
			if (_network is { } cur && Same(cur.Account, account))
				return cur.Task;
			var gen = _generation;
			task = Task.Run(() => LoadNetworkCoreAsync(account, gen));
			_network = (account, task);
		}
		// Lets IsRefreshing observers see the new load.
		Changed?.Invoke();
		return task;
	}

	static async Task<IptvCatalogue> LoadNetworkCoreAsync(IptvAccount account, int gen)
	{
		using var cts = new CancellationTokenSource(LoadTimeout);
		var ct = cts.Token;
		try
		{
			var cat = account switch
			{
				XtreamAccount x => await LoadXtreamWithFallbackAsync(x, ct),
				M3uAccount m => await LoadM3uAsync(m.Url, ct),
				M3uFileAccount f => M3uFile.Parse(f.Content).Catalogue,
				_ => throw new IptvException(IptvFailure.Network),
			};
			// An empty catalogue counts as a failure, so it never replaces a cached or stored one.
			if (cat.IsEmpty)
				throw new IptvException(IptvFailure.Empty);
			var now = NowMs;
			bool wrote = false;
			lock (Gate)
				if (gen == _generation)
				{
					_cached = (account, cat, now);
					_refreshFailure = null;
					wrote = true;
				}
			if (wrote)
				IptvCatalogueStore.Write(account, cat, now, () => { lock (Gate) return gen == _generation; });
			return cat;
		}
		catch (IptvException ex)
		{
			FileLog.Append(LogFile, $"catalogue load failed: {ex.Failure}");
			throw;
		}
		finally
		{
			lock (Gate)
				if (_network is { Account: var a } && Same(a, account) && gen == _generation)
					_network = null;
			Changed?.Invoke();
		}
	}

	static async Task<IptvCatalogue> LoadXtreamWithFallbackAsync(XtreamAccount x, CancellationToken ct)
	{
		try
		{
			return await LoadXtreamAsync(x, ct);
		}
		catch (IptvException ex) when (ex.Failure is not IptvFailure.Expired && x.M3u is not null)
		{
			IptvCatalogue? fromList = null;
			try
			{
				fromList = await LoadM3uAsync(x.M3u, ct);
			}
			catch (IptvException) { }
			if (fromList is null)
				throw;
			return fromList;
		}
	}

	/// <summary>
	/// A null action gives the login request; extra is appended as-is, so callers must escape its
	/// values.
	/// </summary>
	static string Api(XtreamAccount a, string? action, string extra = "") =>
		$"{a.Server}/player_api.php?username={Uri.EscapeDataString(a.Username)}&password={Uri.EscapeDataString(a.Password)}" +
		(action is null ? "" : "&action=" + action) + extra;

	static string Seg(string s) => Uri.EscapeDataString(s);

	static async Task<HttpResponseMessage> GetAsync(string url, CancellationToken ct = default)
	{
		if (!Uri.TryCreate(url, UriKind.Absolute, out var uri))
			throw new IptvException(IptvFailure.Network);
		using var req = new HttpRequestMessage(HttpMethod.Get, uri);
		req.Headers.TryAddWithoutValidation("User-Agent", UserAgent);
		try
		{
			// Only the headers are awaited, so the body is read later through the returned
			// response, which the caller disposes.
			return await Http.SendAsync(req, HttpCompletionOption.ResponseHeadersRead, ct);
		}
		catch (Exception ex) when (ex is HttpRequestException or TaskCanceledException or IOException)
		{
			throw new IptvException(IptvFailure.Network);
		}
	}

	static async Task<string> GetTextAsync(string url, CancellationToken ct = default)
	{
		using var resp = await GetAsync(url, ct);
		try
		{
			// A body served as HTML is reported as Network even when the status is a success, and
			// this check runs before the status check.
			if (IptvHttp.IsHtml(resp.Content.Headers.ContentType?.MediaType) && IptvHttp.BodyIsHtml(await resp.Content.ReadAsStringAsync(ct)))
				throw new IptvException(IptvFailure.Network);
			if (!resp.IsSuccessStatusCode)
				throw new IptvException(IptvFailure.Rejected);
			return await resp.Content.ReadAsStringAsync(ct);
		}
		catch (Exception ex) when (ex is HttpRequestException or OperationCanceledException or IOException)
		{
			// The connection dropped or the load timed out after the headers, while the body was read.
			throw new IptvException(IptvFailure.Network);
		}
	}

	static async Task<IptvCatalogue> LoadXtreamAsync(XtreamAccount a, CancellationToken ct)
	{
		// Login runs first, so its failure stops the load before the six listing requests start in
		// parallel on the same token.
		var liveExt = IptvJson.ParseLogin(await GetTextAsync(Api(a, null), ct));
		var liveCats = CategoriesAsync(a, "get_live_categories", ct);
		var vodCats = CategoriesAsync(a, "get_vod_categories", ct);
		var seriesCats = CategoriesAsync(a, "get_series_categories", ct);
		var live = StreamsAsync(a, "get_live_streams", IptvKind.Live, ct);
		var vod = StreamsAsync(a, "get_vod_streams", IptvKind.Movie, ct);
		var series = StreamsAsync(a, "get_series", IptvKind.Series, ct);
		// Any failed stream listing fails the whole load, while category listings degrade to empty
		// lists.
		await Task.WhenAll(liveCats, vodCats, seriesCats, live, vod, series);

		return new IptvCatalogue(
			new IptvSection(liveCats.Result, live.Result),
			new IptvSection(vodCats.Result, vod.Result),
			new IptvSection(seriesCats.Result, series.Result),
			liveExt);
	}

	static async Task<List<IptvCategory>> CategoriesAsync(XtreamAccount a, string action, CancellationToken ct)
	{
		using var resp = await GetAsync(Api(a, action), ct);
		// A category failure leaves its items uncategorised instead of failing the load.
		if (!resp.IsSuccessStatusCode)
			return [];
		try
		{
			return IptvJson.ParseCategories(await resp.Content.ReadAsStringAsync(ct));
		}
		catch (JsonException)
		{
			return [];
		}
		catch (Exception ex) when (ex is HttpRequestException or OperationCanceledException or IOException)
		{
			// The connection dropped or the load timed out after the headers, while the body was read.
			throw new IptvException(IptvFailure.Network);
		}
	}

	static async Task<List<IptvItem>> StreamsAsync(XtreamAccount a, string action, IptvKind kind, CancellationToken ct)
	{
		using var resp = await GetAsync(Api(a, action), ct);
		if (!resp.IsSuccessStatusCode)
			throw new IptvException(IptvFailure.Rejected);
		try
		{
			await using var body = await resp.Content.ReadAsStreamAsync(ct);
			return IptvJson.ParseStreams(body, kind, a.Server, a.Username, a.Password);
		}
		catch (Exception ex) when (ex is HttpRequestException or OperationCanceledException or IOException)
		{
			// The connection dropped or the load timed out after the headers, while the body was read.
			throw new IptvException(IptvFailure.Network);
		}
	}

	static async Task<IptvCatalogue> LoadM3uAsync(string url, CancellationToken ct)
	{
		using var resp = await GetAsync(url, ct);
		if (!resp.IsSuccessStatusCode)
			throw new IptvException(IptvFailure.Rejected);
		await using var body = await resp.Content.ReadAsStreamAsync(ct);
		// The first buffer comes from Content-Length capped at 256 MiB, or 1 MiB when the length
		// is unknown. A full buffer is doubled before the next read, so a 1.5 MiB body without a
		// length grows from 1 MiB to 2 MiB.
		var buf = ArrayPool<byte>.Shared.Rent((int)Math.Min(resp.Content.Headers.ContentLength ?? 1 << 20, 256 << 20));
		try
		{
			var n = 0;
			while (true)
			{
				if (n == buf.Length)
				{
					var grown = ArrayPool<byte>.Shared.Rent(buf.Length * 2);
					buf.AsSpan(0, n).CopyTo(grown);
					ArrayPool<byte>.Shared.Return(buf);
					buf = grown;
				}
				var read = await body.ReadAsync(buf.AsMemory(n), ct);
				if (read == 0)
					break;
				n += read;
				// Checked after every read, so the size limit holds even when Content-Length was
				// missing or wrong.
				if (n > M3uFile.MaxList)
					throw new IptvException(IptvFailure.TooLarge);
			}
			if (n == 0)
				throw new IptvException(IptvFailure.Empty);
			if (IptvHttp.BodyIsHtml(buf.AsSpan(0, n)))
				throw new IptvException(IptvFailure.Network);
			return M3uFile.Parse(buf.AsSpan(0, n)).Catalogue;
		}
		catch (Exception ex) when (ex is HttpRequestException or OperationCanceledException or IOException)
		{
			// The connection dropped or the load timed out after the headers, while the body was read.
			throw new IptvException(IptvFailure.Network);
		}
		finally
		{
			ArrayPool<byte>.Shared.Return(buf);
		}
	}

	public static string? StreamUrl(IptvAccount account, IptvItem item, string liveExt)
	{
		// An item's own URL wins; otherwise only Xtream live and movie items get a built URL.
		if (item.Url is not null)
			return item.Url;
		if (account is not XtreamAccount a)
			return null;
		return item.Kind switch
		{
			IptvKind.Live => $"{a.Server}/live/{Seg(a.Username)}/{Seg(a.Password)}/{item.Id}.{item.Ext ?? liveExt}",
			IptvKind.Movie => $"{a.Server}/movie/{Seg(a.Username)}/{Seg(a.Password)}/{item.Id}.{item.Ext ?? "mp4"}",
			_ => null,
		};
	}

	public static string EpisodeUrl(XtreamAccount x, IptvEpisode episode) =>
		$"{x.Server}/series/{Seg(x.Username)}/{Seg(x.Password)}/{episode.Id}.{episode.Ext ?? "mp4"}";

	public static async Task<IptvDetails?> DetailsAsync(IptvAccount account, IptvItem item)
	{
		// Empty means there is nothing to fetch, while null means the fetch failed. This request
		// uses only the client's 60 s timeout.
		if (account is not XtreamAccount a || item.Url is not null || item.Kind is IptvKind.Live)
			return IptvDetails.Empty;
		try
		{
			var isSeries = item.Kind is IptvKind.Series;
			var action = isSeries ? "get_series_info" : "get_vod_info";
			var query = $"&{(isSeries ? "series_id" : "vod_id")}={Uri.EscapeDataString(item.Id)}";
			return IptvJson.ParseDetails(await GetTextAsync(Api(a, action, query)), isSeries);
		}
		catch (Exception ex) when (ex is IptvException or JsonException)
		{
			FileLog.Append(LogFile, "details failed: " + (ex is IptvException e ? e.Failure.ToString() : "json"));
			return null;
		}
	}
}
