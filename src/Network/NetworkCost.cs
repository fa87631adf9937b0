using System.Net.NetworkInformation;
using System.Runtime.InteropServices;

namespace Renteno.Network;

/// <summary>
/// Is the active connection one the user is actually paying for? Windows knows — every link it
/// manages carries a cost class, and <c>INetworkCostManager::GetCost</c> reports it. This exists so
/// one fact decides one policy: a relay tunnel refuses to run on a connection Windows has marked
/// metered. A cost class Windows never reported is the unknown case and keeps the old behaviour.
/// </summary>
public static class NetworkCost
{
    /// <summary>
    /// Readings are cached for 30 seconds because each read creates and releases a COM object.
    /// </summary>
    private static readonly TimeSpan Ttl = TimeSpan.FromSeconds(30);
    private static readonly object Gate = new();
    private static uint _cost;
    private static DateTime _readAt = DateTime.MinValue;

    static NetworkCost()
    {
        // An address change drops the cached reading, so the next ask reads afresh.
        NetworkChange.NetworkAddressChanged += (_, _) => Invalidate();
    }

    private static void Invalidate() { lock (Gate) _readAt = DateTime.MinValue; }

    /// <summary>
    /// The current cost class, re-read once the last reading is older than <see cref="Ttl"/> or the
    /// network address changed.
    /// </summary>
    public static uint Current
    {
        get
        {
            lock (Gate)
                if (DateTime.UtcNow - _readAt < Ttl) return _cost;
            // The COM call runs unlocked, so two callers may read at once; the last writer wins,
            // which is harmless for the same value.
            var cost = Read();       // outside the lock
            lock (Gate) { _cost = cost; _readAt = DateTime.UtcNow; }
            return cost;
        }
    }

    public static bool RefusesTunnels => ExitRules.RefusesTunnels(Current);

    private static uint Read()
    {
        object? obj = null;
        try
        {
            var t = Type.GetTypeFromCLSID(NetworkListManagerClsid, throwOnError: false);
            // Zero is the unknown cost class and is what every failure below returns as well.
            if (t == null) return 0;
            obj = Activator.CreateInstance(t);
            if (obj is not INetworkCostManager m) return 0;
            // A null destination asks what today's internet connection costs, which is the whole of
            // what is being asked.
            return m.GetCost(out var cost, IntPtr.Zero) >= 0 ? cost : 0;
        }
        catch
        {
            // Unknown cost.
            return 0;
        }
        finally
        {
            // Released straight away so the COM object does not wait on finalization.
            if (obj != null && Marshal.IsComObject(obj)) { try { Marshal.ReleaseComObject(obj); } catch { } }
        }
    }

    private static readonly Guid NetworkListManagerClsid = new("DCB00C01-570F-4A9B-8D69-199FDBA5723B");

    [ComImport, Guid("DCB00008-570F-4A9B-8D69-199FDBA5723B"),
     InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    private interface INetworkCostManager
    {
        /// <summary>
        /// PreserveSig keeps the HRESULT as the return value instead of turning failures into
        /// exceptions.
        /// </summary>
        [PreserveSig] int GetCost(out uint pCost, IntPtr pDestIPAddr);
        [PreserveSig] int GetDataPlanStatus(IntPtr pDataPlanStatus, IntPtr pDestIPAddr);
        [PreserveSig] int SetDestinationAddresses(uint length, IntPtr pDestIPAddrList,
            [MarshalAs(UnmanagedType.VariantBool)] bool bAppend);
    }
}
