using Renteno.Iptv;
using Renteno.Storage;
using Xunit;

namespace Renteno.Tests;

/// <summary>The live TV settings the appearance card writes, as the live views and the sample poster read them.</summary>
public class AppearanceTests
{
    [Fact]
    public void TheLiveFormatAndNamesAreStoredReadBackAndAnnounced()
    {
        var changes = 0;
        Action count = () => changes++;
        IptvStore.Changed += count;
        try
        {
            IptvStore.LiveFormat = IptvLiveFormat.Square;
            IptvStore.LiveNames = false;
            // The getters read the files each time, as a new start does.
            Assert.Equal(IptvLiveFormat.Square, IptvStore.LiveFormat);
            Assert.False(IptvStore.LiveNames);
            Assert.Equal(2, changes);
        }
        finally
        {
            IptvStore.Changed -= count;
            IptvStore.LiveFormat = IptvLiveFormat.Portrait;
            IptvStore.LiveNames = true;
        }
    }
}
