// Stand-in for LibVLCSharp.WPF's VideoView, which NuGet does not serve here. It is a plain
// ContentControl that holds the MediaPlayer the live player sets and shows the overlay content
// the view puts inside it; the live player draws the video on its own child window
// (VideoWindow.NewSurface), so no native surface is made here.
using System.Windows;
using System.Windows.Controls;
using LibVLCSharp.Shared;

namespace LibVLCSharp.WPF;

public class VideoView : ContentControl
{
    public static readonly DependencyProperty MediaPlayerProperty = DependencyProperty.Register(
        nameof(MediaPlayer), typeof(MediaPlayer), typeof(VideoView));

    public MediaPlayer? MediaPlayer
    {
        get => (MediaPlayer?)GetValue(MediaPlayerProperty);
        set => SetValue(MediaPlayerProperty, value);
    }
}
