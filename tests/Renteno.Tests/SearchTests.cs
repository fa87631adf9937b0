using Renteno.Iptv;
using Renteno.Network;
using Renteno.Storage;
using Renteno.Views;
using Xunit;

namespace Renteno.Tests;

/// <summary>
/// The Search page's selection (SearchResults), over a catalogue the IPTV page has loaded for the
/// active account, or that the page loads from the disk copy after a restart.
/// </summary>
public class SearchTests
{
    [Fact]
    public async Task AQueryFindsATitleByItsWordsInAnyOrderAndLeavesOutAHiddenOne()
    {
        var account = new M3uFileAccount(null, "search.m3u", """
            #EXTM3U
            #EXTINF:-1 group-title="Films",The Lion King
            http://127.0.0.1/movie/1.mkv
            #EXTINF:-1 group-title="Late",King of the Night
            http://127.0.0.1/movie/2.mkv
            """);
        Assert.True(IptvStore.AddAccount(account));
        await IptvRepository.LoadAsync(account, reload: true);
        try
        {
            Assert.Equal(["The Lion King"], SearchResults.For(account, " king LION ")!.Select(i => i.Name));
            // One letter is no search at all.
            Assert.Null(SearchResults.For(account, " k "));
            Assert.Equal(2, SearchResults.For(account, "king")!.Count);
            IptvArrangeStore.Update(account, IptvKind.Movie, t => { t.Hidden.Add("Late"); return t; });
            Assert.Equal(["The Lion King"], SearchResults.For(account, "king")!.Select(i => i.Name));

            // A restart: only the disk copy is left, which the page loads before it searches.
            IptvRepository.Forget();
            Assert.Empty(SearchResults.For(account, "king lion")!);
            await SearchResults.Load(account);
            Assert.Equal(["The Lion King"], SearchResults.For(account, "king lion")!.Select(i => i.Name));
        }
        finally { IptvStore.RemoveAccount(account); }
    }
}
