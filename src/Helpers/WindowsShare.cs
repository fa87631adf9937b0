using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace Renteno.Helpers;

/// <summary>
/// The Windows share sheet: the "Share" that Explorer shows.
///
/// <para>The sheet asks its source app for the data. So a DataRequested handler is registered on the
/// DataTransferManager of the window. The handler is a COM object built here by hand, out of a vtable of our own.
/// It has to declare the parameterized handler interface id, or the sheet cannot use it.</para>
///
/// <para>The handler answers IUnknown, IAgileObject and the handler interface. Every other query is refused and
/// written to the log once.</para>
/// </summary>
internal static class WindowsShare
{
    static readonly Guid IidInterop = new("3A3DCD6C-3EAB-43DC-BCDE-45671CE800C8");
    static readonly Guid IidDataTransferManager = new("A5CAEE9B-8708-49D1-8D36-67D25A8DA00C");
    static readonly Guid IidUnknown = new("00000000-0000-0000-C000-000000000046");
    static readonly Guid IidAgile = new("94EA2B94-E9CC-49E0-C0FF-EE64CA8F5B90");
    /// <summary>
    /// Computed once at type load. The sheet queries the handler for this id, and QueryInterface
    /// compares against it.
    /// </summary>
    static readonly Guid HandlerIid = ComputeHandlerIid();

    /// <summary>
    /// The payload of the latest Share call. Invoke reads these when the sheet asks for data, so a
    /// second Share before the sheet asks replaces what the first would have sent.
    /// </summary>
    static string _title = "", _text = "";
    /// <summary>
    /// Windows that already have the handler attached. The registration token is discarded, so the
    /// handler stays attached for the life of the process and must not be added twice.
    /// </summary>
    static readonly HashSet<nint> Registered = [];

    /// <summary>Opens the sheet for a window and a payload. It returns false when the system has no share sheet
    /// or refuses to show one.</summary>
    public static bool Share(nint hwnd, string title, string text)
    {
        // Stored before any COM call, so the data is in place even if the sheet asks while
        // ShowShareUIForWindow is still running.
        _title = title;
        _text = text;
        nint factory = 0, manager = 0, classId = 0;

        try
        {
            // RoGetActivationFactory takes the class name as an HSTRING. It is deleted in the
            // finally block.
            if (WindowsCreateString("Windows.ApplicationModel.DataTransfer.DataTransferManager",
                                    "Windows.ApplicationModel.DataTransfer.DataTransferManager".Length,
                                    out classId) != 0) return false;
            var iid = IidInterop;
            // The factory is queried for IDataTransferManagerInterop, the desktop route that takes
            // an HWND instead of a CoreWindow.
            if (RoGetActivationFactory(classId, ref iid, out factory) != 0 || factory == 0) return false;

            // IDataTransferManagerInterop::GetForWindow at vtable slot 3.
            var getForWindow = Slot<GetForWindowFn>(factory, 3);
            var dtm = IidDataTransferManager;
            // A zero HRESULT with a null manager is also treated as failure, so later slot reads
            // never dereference zero.
            if (getForWindow(factory, hwnd, ref dtm, out manager) != 0 || manager == 0) return false;

            // The sheet asks for the data through this handler. It is registered once per window.
            if (!Registered.Contains(hwnd))
            {
                // IDataTransferManager::add_DataRequested at slot 6.
                if (Slot<AddHandlerFn>(manager, 6)(manager, Handler.Instance, out _) != 0) return false;
                // Added only after add_DataRequested succeeds, so a failed attempt is retried on
                // the next Share.
                Registered.Add(hwnd);
            }

            // ShowShareUIForWindow is slot 4 of the same interop interface as GetForWindow.
            int hr = Slot<ShowShareUiFn>(factory, 4)(factory, hwnd);
            if (hr != 0) FileLog.Append("referral.log", $"share sheet refused 0x{hr:X8}");
            return hr == 0;
        }
        catch (Exception ex) when (ex is COMException or EntryPointNotFoundException or
                                        DllNotFoundException or SEHException)
        {
            // Only interop and loader failures are caught here. Any other exception propagates,
            // and the finally block still releases what was acquired.
            FileLog.Append("referral.log", "share sheet unavailable (" + ex.GetType().Name + ")");
            return false;
        }
        finally
        {
            // Released in reverse order of acquisition. Each pointer is released only if it was
            // set, so an early return leaks nothing.
            if (manager != 0) Marshal.Release(manager);
            if (factory != 0) Marshal.Release(factory);
            if (classId != 0) WindowsDeleteString(classId);
        }
    }

    /// <summary>The interface id of pinterface({9de1c534-6ae1-11e0-84e1-18a905bcc53f})<br/>
    /// (Windows.ApplicationModel.DataTransfer.DataTransferManager; {a5caee9b-8708-49d1-8d36-67d25a8da00c})<br/>
    /// (Windows.ApplicationModel.DataTransfer.DataRequestedEventArgs; {cb8ba807-6ac5-43c9-8ac5-9ba232163182}))<para>
    /// This is the event handler type of DataRequested. The id is the SHA-1 of the signature text under the
    /// pinterface namespace, made into a version 5 guid.</para>
    /// </summary>
    static Guid ComputeHandlerIid()
    {
        const string text = "pinterface({9de1c534-6ae1-11e0-84e1-18a905bcc53f};" +
            "rc(Windows.ApplicationModel.DataTransfer.DataTransferManager;{a5caee9b-8708-49d1-8d36-67d25a8da00c});" +
            "rc(Windows.ApplicationModel.DataTransfer.DataRequestedEventArgs;{cb8ba807-6ac5-43c9-8ac5-9ba232163182}))";
        // The hash input is the 16 namespace bytes followed by the UTF-8 signature text.
        var input = new byte[16 + Encoding.UTF8.GetByteCount(text)];
        // The WinRT pinterface namespace, 11f47ad5-7b73-42c0-abae-878b1e16adee, in byte order.
        byte[] ns = [0x11, 0xf4, 0x7a, 0xd5, 0x7b, 0x73, 0x42, 0xc0, 0xab, 0xae, 0x87, 0x8b, 0x1e, 0x16, 0xad, 0xee];
        Array.Copy(ns, input, 16);
        // The signature text is case-sensitive and must match exactly. One changed character gives
        // a different id, and the sheet then finds no handler it can use.
        Encoding.UTF8.GetBytes(text, 0, text.Length, input, 16);
        var hash = SHA1.HashData(input);
        // Version 5: the high nibble of byte 6 becomes 5. For example, 0xA7 becomes 0x57.
        hash[6] = (byte)((hash[6] & 0x0F) | 0x50);
        // Variant bits 10: the top two bits of byte 8 are forced to binary 10. For example, 0xF3
        // becomes 0xB3.
        hash[8] = (byte)((hash[8] & 0x3F) | 0x80);
        // The hash is big-endian, while Guid's int and short fields are little-endian. The first
        // eight bytes are therefore reversed per field before conversion. Bytes 8 to 15 are taken
        // as they are.
        return new Guid(
            BitConverter.ToUInt32([hash[3], hash[2], hash[1], hash[0]]),
            BitConverter.ToUInt16([hash[5], hash[4]]),
            BitConverter.ToUInt16([hash[7], hash[6]]),
            hash[8], hash[9], hash[10], hash[11], hash[12], hash[13], hash[14], hash[15]);
    }

    /// <summary>The DataRequested handler: a vtable of our own and one delegate that fills the sheet in.</summary>
    static class Handler
    {
        static nint Build()
        {
            // [QueryInterface, AddRef, Release, Invoke], stdcall. The delegates stay rooted in static fields for
            // the life of the process. The sheet calls through function pointers, and the GC would collect what it can't see.
            var vtable = Marshal.AllocHGlobal(4 * IntPtr.Size);
            // The vtable order must be QueryInterface, AddRef, Release, Invoke, because callers
            // reach each method by its slot.
            var p = vtable;
            Marshal.WriteIntPtr(p, 0, Marshal.GetFunctionPointerForDelegate(QiDelegate));
            p += IntPtr.Size;
            Marshal.WriteIntPtr(p, 0, Marshal.GetFunctionPointerForDelegate(AddRefDelegate));
            p += IntPtr.Size;
            Marshal.WriteIntPtr(p, 0, Marshal.GetFunctionPointerForDelegate(ReleaseDelegate));
            p += IntPtr.Size;
            Marshal.WriteIntPtr(p, 0, Marshal.GetFunctionPointerForDelegate(InvokeDelegate));

            // The object is a single pointer to the vtable. It has no state of its own and is
            // never freed.
            var comObject = Marshal.AllocHGlobal(IntPtr.Size);
            Marshal.WriteIntPtr(comObject, vtable);
            return comObject;
        }

        /// <summary>IUnknown, IAgileObject and HandlerIid get the handler itself. Any other interface is refused,
        /// and the log records it the first time it is asked for.</summary>
        static int QueryInterface(nint self, ref Guid iid, out nint ppv)
        {
            if (iid == IidUnknown || iid == IidAgile || iid == HandlerIid)
            {
                // Every answered interface returns the same pointer, which works because all three
                // share the one vtable.
                ppv = self;
                return 0;
            }
            ppv = 0;
            if (AskedFor.Add(iid)) FileLog.Append("referral.log", $"share handler asked for {iid}, not answered");
            // ppv is zeroed before the refusal, as COM requires for a failed QueryInterface.
            return unchecked((int)0x80004002); // E_NOINTERFACE
        }

        static readonly QueryInterfaceFn QiDelegate = QueryInterface;
        /// <summary>
        /// The reference counts are constants because the object lives as long as the process, and
        /// nothing it holds has to be released.
        /// </summary>
        static readonly RefCountFn AddRefDelegate = _ => 2;
        static readonly RefCountFn ReleaseDelegate = _ => 1;
        static readonly InvokeFn InvokeDelegate = Invoke;
        /// <summary>
        /// Declared after the four delegates, because static initializers run in textual order.
        /// Build would otherwise read null fields.
        /// </summary>
        public static readonly nint Instance = Build();

        static readonly HashSet<Guid> AskedFor = [];

        static int Invoke(nint self, nint sender, nint args)
        {
            // DataRequestedEventArgs at vtable slot 6 gives the DataRequest, slot 6 of that gives the DataPackage.
            nint argsPtr = 0, request = 0, dataObj = 0, hstring = 0, title = 0;
            try
            {
                // Any failure returns S_OK without data, so the sheet is never handed an error
                // from this handler.
                if (Slot<GetPtrFn>(args, 6)(args, out argsPtr) != 0) return 0;
                if (Slot<GetPtrFn>(argsPtr, 6)(argsPtr, out request) != 0) return 0;
                // The title is set only if the data package's properties are obtained. The text is
                // still set if they are not.
                if (Slot<GetPtrFn>(request, 7)(request, out dataObj) == 0)
                {
                    WindowsCreateString(_title, _title.Length, out title);
                    Slot<SetHstringFn>(dataObj, 7)(dataObj, title); // the title, before the text
                }

                WindowsCreateString(_text, _text.Length, out hstring);
                // The HSTRING is deleted in the finally block, so the request must copy the text.
                int taken = Slot<SetHstringFn>(request, 16)(request, hstring); // SetText at slot 16
                FileLog.Append("referral.log", $"share sheet asked for its data, SetText 0x{taken:X8}");
            }
            finally
            {
                if (hstring != 0) WindowsDeleteString(hstring);
                if (title != 0) WindowsDeleteString(title);
                if (dataObj != 0) Marshal.Release(dataObj);
                if (request != 0) Marshal.Release(request);
                if (argsPtr != 0) Marshal.Release(argsPtr);
            }
            // S_OK is returned even when SetText fails. Its HRESULT is only logged.
            return 0;
        }
    }

    static T Slot<T>(nint comObject, int slot) where T : Delegate
    {
        // The first pointer-sized word of a COM object is its vtable pointer. The slot offset
        // scales with the pointer size: slot 6 is byte 48 on 64-bit.
        var vtable = Marshal.ReadIntPtr(comObject);
        return Marshal.GetDelegateForFunctionPointer<T>(Marshal.ReadIntPtr(vtable, slot * IntPtr.Size));
    }

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    delegate int GetForWindowFn(nint self, nint hwnd, ref Guid riid, out nint manager);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    delegate int ShowShareUiFn(nint self, nint hwnd);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    delegate int AddHandlerFn(nint self, nint handler, out long token);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    delegate int QueryInterfaceFn(nint self, ref Guid iid, out nint ppv);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    delegate uint RefCountFn(nint self);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    delegate int InvokeFn(nint self, nint sender, nint args);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    delegate int GetPtrFn(nint self, out nint value);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    delegate int SetHstringFn(nint self, nint value);

    [DllImport("combase.dll", CharSet = CharSet.Unicode)]
    static extern int WindowsCreateString(string sourceString, int length, out nint hstring);
    [DllImport("combase.dll")]
    static extern int WindowsDeleteString(nint hstring);
    [DllImport("combase.dll")]
    static extern int RoGetActivationFactory(nint activatableClassId, ref Guid iid, out nint factory);
}
