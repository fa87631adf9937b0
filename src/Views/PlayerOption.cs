using System.ComponentModel;

namespace Renteno.Views;

/// <summary>
/// Which player panel a row belongs to.
/// </summary>
public enum PlayerOptionKind
{
    Aspect
}

/// <summary>
/// One choice row in a player panel. Only IsSelected raises change notifications; the other
/// members are set once at creation.
/// </summary>
public sealed class PlayerOption : INotifyPropertyChanged
{
    public PlayerOptionKind Kind { get; init; }
    public string Label { get; init; } = "";
    public int Index { get; init; }
    private bool _isSelected;
    public bool IsSelected
    {
        get => _isSelected;
        set
        {
            if (_isSelected == value)
            {
                return;
            }
            _isSelected = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsSelected)));
        }
    }
    public event PropertyChangedEventHandler? PropertyChanged;
}
