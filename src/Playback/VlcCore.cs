using System.Runtime.InteropServices;



namespace Renteno.Playback;



/// <summary>

/// Direct calls into <c>libvlccore</c> for variables that <c>libvlc</c> does

/// not expose, such as subtitle margin and style.

///

/// <para>The exports are looked up once in the already loaded

/// <c>libvlccore.dll</c>; when they are missing, every call does nothing.</para>

/// </summary>

internal static class VlcCore

{

    /// <summary>VLC_VAR_INTEGER (vlc_variables.h).</summary>

    public const int VarInteger = 48;



    /// <summary>Most children read from one list; guards against a corrupt count.</summary>

    private const int MaxChildren = 64;



    /// <summary>
    /// This only finds a module that is already loaded; it returns zero rather than loading
    /// libvlccore.
    /// </summary>
    [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]

    private static extern nint GetModuleHandleW(string name);



    /// <summary>
    /// The delegate types must match the native signatures exactly, with the cdecl convention.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]

    private delegate nint ListChildrenFn(nint obj);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]

    private delegate void ListReleaseFn(nint list);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]

    private delegate int VarCreateFn(nint obj, [MarshalAs(UnmanagedType.LPStr)] string name, int type);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]

    private delegate int VarSetCheckedFn(nint obj, [MarshalAs(UnmanagedType.LPStr)] string name, int type, long value);



    /// <summary>
    /// Keeping the delegates in a static field keeps them alive for every later call.
    /// </summary>
    private sealed record Api(ListChildrenFn ListChildren, ListReleaseFn ListRelease, VarCreateFn VarCreate, VarSetCheckedFn VarSetChecked);

    private static Api? _api;

    private static bool _resolved;



    /// <summary>Lists children of <paramref name="parent"/> and sets the integer

    /// variable on each one that accepts it. Returns how many were set;

    /// nested lists are walked up to <paramref name="depth"/>.</summary>

    public static int SetOnChildren(nint parent, string name, long value, int depth)

    {

        var api = Resolve();

        // A depth of zero ends the recursion; a call with depth 1 touches only the direct
        // children.
        if (api is null || parent == 0 || depth == 0) return 0;

        var list = api.ListChildren(parent);

        if (list == 0) return 0;

        var set = 0;

        try

        {

            // This reads the list as a 4-byte count at offset 4 and an array pointer at offset 8,
            // a 64-bit layout. A negative count becomes 0, and anything above 64 is cut to 64.
            var count = Math.Clamp(Marshal.ReadInt32(list, 4), 0, MaxChildren);

            var array = Marshal.ReadIntPtr(list, 8);

            for (var i = 0; i < count && array != 0; i++)

            {

                // Entries are read 8 bytes apart, the pointer size of a 64-bit process.
                var child = Marshal.ReadIntPtr(array, i * 8);

                if (child == 0) continue;

                // A return of zero means success; a child that lacks the variable is skipped but
                // still searched.
                if (api.VarSetChecked(child, name, VarInteger, value) == 0)

                    set++;

                // Each child's own subtree is added to the count, one level shallower.
                set += SetOnChildren(child, name, value, depth - 1);

            }

        }

        finally

        {

            // The list is released even if a call inside the loop throws.
            api.ListRelease(list);

        }

        return set;

    }



    /// <summary>Creates <paramref name="name"/> on <paramref name="obj"/> when

    /// <paramref name="create"/> is set, then writes it. Returns whether the

    /// write succeeded.</summary>

    public static bool CreateAndSet(nint obj, string name, long value, bool create)

    {

        var api = Resolve();

        if (api is null || obj == 0) return false;

        // A non-zero result from var_Create is a failure, and the write is then skipped.
        if (create && api.VarCreate(obj, name, VarInteger) != 0) return false;

        return api.VarSetChecked(obj, name, VarInteger, value) == 0;

    }



    private static Api? Resolve()

    {

        if (_resolved) return _api;

        // Set before the lookup, so a failed lookup is logged once and never retried.
        _resolved = true;

        var core = GetModuleHandleW("libvlccore.dll");

        if (core == 0 ||

            !NativeLibrary.TryGetExport(core, "vlc_list_children", out var lc) ||

            !NativeLibrary.TryGetExport(core, "vlc_list_release", out var lr) ||

            !NativeLibrary.TryGetExport(core, "var_Create", out var vc) ||

            !NativeLibrary.TryGetExport(core, "var_SetChecked", out var vs))

        {

            Renteno.Helpers.FileLog.Append("player.log", "libvlccore exports not found — subtitle margin / style left to libvlc");

            return null;

        }

        _api = new Api(

            Marshal.GetDelegateForFunctionPointer<ListChildrenFn>(lc),

            Marshal.GetDelegateForFunctionPointer<ListReleaseFn>(lr),

            Marshal.GetDelegateForFunctionPointer<VarCreateFn>(vc),

            Marshal.GetDelegateForFunctionPointer<VarSetCheckedFn>(vs));

        return _api;

    }

}
