using Renteno.Iptv;
using Renteno.Network;
using Renteno.Storage;
using Renteno.Views;
using Xunit;

namespace Renteno.Tests;

/// <summary>
/// The Search page's selection (SearchResults), over a catalogue the IPTV page has loaded for the
/// active account.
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
        await IptvRepository.LoadAsync(account, reload: true);
        Assert.True(IptvStore.AddAccount(account));
        try
        {
            Assert.Equal(["The Lion King"], SearchResults.For(account, " king LION ")!.Select(i => i.Name));
            // One letter is no search at all.
            Assert.Null(SearchResults.For(account, " k "));
            Assert.Equal(2, SearchResults.For(account, "king")!.Count);
            IptvArrangeStore.Update(account, IptvKind.Movie, t => { t.Hidden.Add("Late"); return t; });
            Assert.Equal(["The Lion King"], SearchResults.For(account, "king")!.Select(i => i.Name));
        }
        finally { IptvStore.RemoveAccount(account); }
    }
}
