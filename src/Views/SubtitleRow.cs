/*
 * Wraps one OpenSubtitleResult for display, passing through its name and meta text, with a
 * separator flag fixed at construction and a download flag that notifies bound views when it
 * changes.
 */
using Renteno.Models;
using System.ComponentModel;

namespace Renteno.Views;

public sealed class SubtitleRow(OpenSubtitleResult result, bool showSeparator) : INotifyPropertyChanged
{
    private bool _isDownloading;

    public OpenSubtitleResult Result { get; } = result;
    public string Name => Result.Name;
    public string Meta => Result.Meta;
    public bool ShowSeparator { get; } = showSeparator;

    public bool IsDownloading
    {
        get => _isDownloading;
        set
        {
            // Setting the same value returns early, so no change event fires.
            if (_isDownloading == value) return;
            _isDownloading = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsDownloading)));
        }
    }

    public event PropertyChangedEventHandler? PropertyChanged;
}
