/*
 * Holds one entry of a live menu. Identity, label, icon, optional channel and thumbnail size are
 * set once at creation, while the Playing and Watching flags notify bindings when they change.
 */
using System.ComponentModel;
using Renteno.Iptv;

namespace Renteno.Views;

public sealed class LiveMenuRow : INotifyPropertyChanged
{
    public required string Id { get; init; }
    public required string Label { get; init; }
    public string? Icon { get; init; }
    private bool _playing;
    public bool Playing
    {
        get => _playing;
        set
        {
            // Setting the same value again returns early, so no change event fires and bound views
            // are not refreshed needlessly.
            if (_playing == value)
            {
                return;
            }
            _playing = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Playing)));
        }
    }
    private bool _watching;
    public bool Watching
    {
        get => _watching;
        set
        {
            if (_watching == value)
            {
                return;
            }
            _watching = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Watching)));
        }
    }
    public event PropertyChangedEventHandler? PropertyChanged;
    public IptvItem? Channel { get; init; }
    public double ThumbWidth { get; init; }
    public double ThumbHeight { get; init; }
}
