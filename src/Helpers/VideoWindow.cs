using System;
using System.Runtime.InteropServices;

namespace Renteno.Helpers;

/// <summary>
/// Win32 helpers for the live player's picture: the child window VLC draws into, kept black
/// while nothing is drawn, and the display kept awake while a stream plays.
/// </summary>
internal static class VideoWindow
{
    private const int WmCtlColorStatic = 0x0138;
    private const int BlackBrush = 4;
    private const uint WsChild = 0x40000000, WsVisible = 0x10000000, WsClipChildren = 0x02000000, WsClipSiblings = 0x04000000;
    /// <summary>SS_BLACKRECT: a static control that fills itself with the frame colour, black.</summary>
    private const uint SsBlackRect = 0x04;
    private const uint EsContinuous = 0x80000000, EsSystemRequired = 0x00000001, EsDisplayRequired = 0x00000002;

    /// <summary>
    /// A window hook answering WM_CTLCOLORSTATIC with the black stock brush, so a static child
    /// window (VLC's host) paints black rather than in the dialog colour.
    /// </summary>
    public static IntPtr CtlColorStaticHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
    {
        if (msg != WmCtlColorStatic) return IntPtr.Zero;
        SetBkColor(wParam, 0);
        handled = true;
        return GetStockObject(BlackBrush);
    }

    /// <summary>Fills the window's client area black once; a zero handle does nothing.</summary>
    public static void PaintBlack(IntPtr hwnd)
    {
        if (hwnd == IntPtr.Zero || !GetClientRect(hwnd, out Rect rect)) return;
        IntPtr dc = GetDC(hwnd);
        if (dc == IntPtr.Zero) return;
        FillRect(dc, ref rect, GetStockObject(BlackBrush));
        ReleaseDC(hwnd, dc);
    }

    /// <summary>Makes a black child window filling <paramref name="host"/>; zero when it cannot.</summary>
    public static IntPtr NewSurface(IntPtr host)
    {
        GetClientRect(host, out Rect rect);
        return CreateWindowExW(0, "STATIC", null,
            WsChild | WsVisible | WsClipChildren | WsClipSiblings | SsBlackRect,
            0, 0, rect.Right - rect.Left, rect.Bottom - rect.Top,
            host, IntPtr.Zero, GetModuleHandleW(null), IntPtr.Zero);
    }

    /// <summary>Sizes the surface to the host's client area less <paramref name="insetPx"/> on the right.</summary>
    public static void FitToHost(IntPtr surface, IntPtr host, int insetPx)
    {
        if (!GetClientRect(host, out Rect rect)) return;
        MoveWindow(surface, 0, 0, Math.Max(0, rect.Right - rect.Left - insetPx), rect.Bottom - rect.Top, true);
    }

    /// <summary>Keeps the display and the system awake while on; off hands both back to the power settings.</summary>
    public static void SetKeepAwake(bool on) =>
        SetThreadExecutionState(on ? EsContinuous | EsSystemRequired | EsDisplayRequired : EsContinuous);

    /// <summary>The cursor in screen pixels.</summary>
    public static bool TryGetCursorPos(out System.Windows.Point point)
    {
        bool ok = GetCursorPos(out CursorPoint p);
        point = new System.Windows.Point(p.X, p.Y);
        return ok;
    }

    [StructLayout(LayoutKind.Sequential)]
    private struct Rect { public int Left, Top, Right, Bottom; }

    [StructLayout(LayoutKind.Sequential)]
    private struct CursorPoint { public int X, Y; }

    [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern IntPtr CreateWindowExW(uint exStyle, string className, string? windowName, uint style,
        int x, int y, int width, int height, IntPtr parent, IntPtr menu, IntPtr instance, IntPtr param);
    [DllImport("user32.dll")]
    private static extern bool MoveWindow(IntPtr hwnd, int x, int y, int width, int height, bool repaint);
    [DllImport("user32.dll")]
    private static extern bool GetClientRect(IntPtr hwnd, out Rect rect);
    [DllImport("user32.dll")]
    private static extern IntPtr GetDC(IntPtr hwnd);
    [DllImport("user32.dll")]
    private static extern int ReleaseDC(IntPtr hwnd, IntPtr dc);
    [DllImport("user32.dll")]
    private static extern int FillRect(IntPtr dc, ref Rect rect, IntPtr brush);
    [DllImport("user32.dll")]
    private static extern bool GetCursorPos(out CursorPoint point);
    [DllImport("gdi32.dll")]
    private static extern IntPtr GetStockObject(int index);
    [DllImport("gdi32.dll")]
    private static extern uint SetBkColor(IntPtr dc, uint color);
    [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
    private static extern IntPtr GetModuleHandleW(string? name);
    [DllImport("kernel32.dll")]
    private static extern uint SetThreadExecutionState(uint flags);
}
