// Stand-in for LibVLCSharp.WPF's VideoView, which NuGet does not serve here. It does for the live
// player what the library's control does: it hosts a native child window (a STATIC window, which the
// player's WM_CTLCOLORSTATIC hook paints black) and hands that window to the MediaPlayer it is given
// as the place to draw; and since WPF cannot draw over a native child window, it shows its content
// (the player's chrome) in a borderless transparent window kept over itself. That window's
// background is almost clear rather than clear, so clicks on it land on the content instead of
// falling through to the video.
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using MediaPlayer = LibVLCSharp.Shared.MediaPlayer;

namespace LibVLCSharp.WPF;

public class VideoView : ContentControl
{
    public static readonly DependencyProperty MediaPlayerProperty = DependencyProperty.Register(
        nameof(MediaPlayer), typeof(MediaPlayer), typeof(VideoView),
        new PropertyMetadata(null, (d, e) => ((VideoView)d).OnMediaPlayerChanged(e)));

    private NativeHost? _host;
    private Window? _owner, _overlay;

    public VideoView()
    {
        Template = new ControlTemplate(typeof(VideoView))
        {
            VisualTree = new FrameworkElementFactory(typeof(NativeHost), "PART_PlayerHost"),
        };
        Loaded += OnLoaded;
        Unloaded += OnUnloaded;
    }

    public MediaPlayer? MediaPlayer
    {
        get => (MediaPlayer?)GetValue(MediaPlayerProperty);
        set => SetValue(MediaPlayerProperty, value);
    }

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();
        _host = GetTemplateChild("PART_PlayerHost") as NativeHost;
        if (_host != null) _host.Built += handle => { if (MediaPlayer is { } player) player.Hwnd = handle; };
    }

    // The player let go of draws nowhere; the one taken draws into the hosted window once it exists.
    private void OnMediaPlayerChanged(DependencyPropertyChangedEventArgs e)
    {
        if (e.OldValue is MediaPlayer old) old.Hwnd = IntPtr.Zero;
        if (e.NewValue is MediaPlayer player && _host?.Handle is { } handle && handle != IntPtr.Zero) player.Hwnd = handle;
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        _owner = Window.GetWindow(this);
        if (_owner == null) return;
        if (_overlay == null)
        {
            // The content moves to the overlay window while loaded; it cannot have two parents.
            object content = Content;
            Content = null;
            _overlay = new Window
            {
                WindowStyle = WindowStyle.None,
                AllowsTransparency = true,
                Background = new SolidColorBrush(Color.FromArgb(1, 0, 0, 0)),
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                ShowActivated = false,
                Content = content,
            };
        }
        _overlay.Owner = _owner;
        _owner.LocationChanged += Track;
        _owner.SizeChanged += Track;
        _owner.StateChanged += Track;
        LayoutUpdated += Track;
        Track(this, EventArgs.Empty);
    }

    private void OnUnloaded(object sender, RoutedEventArgs e)
    {
        LayoutUpdated -= Track;
        if (_owner != null)
        {
            _owner.LocationChanged -= Track;
            _owner.SizeChanged -= Track;
            _owner.StateChanged -= Track;
        }
        // The overlay closes with the view; its content comes back here, so a view loaded again (a
        // page back from the back stack) builds a new overlay around it.
        if (_overlay == null) return;
        object content = _overlay.Content;
        _overlay.Content = null;
        _overlay.Close();
        _overlay = null;
        Content = content;
    }

    // Keeps the overlay window on this control's screen rectangle, and out of sight while the
    // control or its window is.
    private void Track(object? sender, EventArgs e)
    {
        if (_overlay == null || _owner == null) return;
        if (!IsVisible || _owner.WindowState == WindowState.Minimized
            || PresentationSource.FromVisual(this) is not { CompositionTarget: { } target })
        {
            if (_overlay.IsVisible) _overlay.Hide();
            return;
        }
        Point at = target.TransformFromDevice.Transform(PointToScreen(new Point(0, 0)));
        if (_overlay.Left != at.X) _overlay.Left = at.X;
        if (_overlay.Top != at.Y) _overlay.Top = at.Y;
        if (_overlay.Width != ActualWidth) _overlay.Width = ActualWidth;
        if (_overlay.Height != ActualHeight) _overlay.Height = ActualHeight;
        if (!_overlay.IsVisible) _overlay.Show();
    }

    /// <summary>The native window the player draws into.</summary>
    private sealed class NativeHost : HwndHost
    {
        private const int WsChild = 0x40000000, WsVisible = 0x10000000, WsClipChildren = 0x02000000;

        public event Action<IntPtr>? Built;

        protected override HandleRef BuildWindowCore(HandleRef hwndParent)
        {
            IntPtr hwnd = CreateWindowExW(0, "STATIC", null, WsChild | WsVisible | WsClipChildren,
                0, 0, 0, 0, hwndParent.Handle, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
            Dispatcher.BeginInvoke(new Action(() => Built?.Invoke(hwnd)));
            return new HandleRef(this, hwnd);
        }

        protected override void DestroyWindowCore(HandleRef hwnd) => DestroyWindow(hwnd.Handle);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr CreateWindowExW(int exStyle, string className, string? windowName, int style,
            int x, int y, int width, int height, IntPtr parent, IntPtr menu, IntPtr instance, IntPtr param);

        [DllImport("user32.dll")]
        private static extern bool DestroyWindow(IntPtr hwnd);
    }
}
