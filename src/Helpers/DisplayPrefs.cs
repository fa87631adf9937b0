using System.ComponentModel;

namespace Renteno.Helpers;

/// <summary>
/// The display preferences the cards follow while they are on screen.
/// </summary>
public sealed class DisplayPrefs : INotifyPropertyChanged
{
    private double _posterScale = 1;

    public static DisplayPrefs Current { get; } = new();

    /// <summary>
    /// The poster size as a factor of the designed size; 1 is the designed size.
    /// </summary>
    public double PosterScale
    {
        get => _posterScale;
        set
        {
            if (_posterScale == value) return;
            _posterScale = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(PosterScale)));
        }
    }

    public event PropertyChangedEventHandler? PropertyChanged;
}
