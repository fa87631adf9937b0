using System.ComponentModel;
using Renteno.Config;
namespace Renteno.Views;
/// <summary>One row of the channel half of Arrange view.</summary>
public sealed class ArrangeChannelRow : INotifyPropertyChanged
{
    private bool _hidden;
    private int _index;
    private int _count;
    public ArrangeChannelRow(string id, string name) { Id = id; Name = name; }
    public string Id { get; }
    public string Name { get; }
    public string TopLabel => ArrangeStrings.Ui.MoveToTop;
    /// <summary>Lets a test find the top button of one named channel.</summary>
    public string TopId => "ChannelTop_" + Id;
    /// <summary>
    /// These ids stay unique per row only while channel ids are unique.
    /// </summary>
    public string UpId => "ChannelUp_" + Id;
    public string DownId => "ChannelDown_" + Id;
    public string EyeId => "ChannelEye_" + Id;
    public bool Hidden
    {
        get => _hidden;
        set
        {
            // An unchanged value returns early so no needless full refresh fires.
            if (_hidden == value) return;
            _hidden = value;
            // The icon, label, status and opacity all depend on the hidden state.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(null));
        }
    }
    /// <summary>The hidden state draws a crossed-out eye.</summary>
    public string EyeIcon => _hidden
        ? "M3 3l18 18M10.6 6.1A9.6 9.6 0 0 1 12 6c6 0 10 6 10 6a17 17 0 0 1-3.2 3.8M6.6 6.6C3.9 8.4 2 12 2 12s4 7 10 7c1.8 0 3.4-.6 4.8-1.4"
        : "M2 12s4-7 10-7 10 7 10 7-4 7-10 7S2 12 2 12zM12 9a3 3 0 1 0 0 6 3 3 0 0 0 0-6z";
    public string EyeLabel => _hidden ? ArrangeStrings.Ui.ShowRow : ArrangeStrings.Ui.HideRow;
    /// <summary>The statement of the current state.</summary>
    public string EyeStatus => _hidden ? "hidden" : "visible";
    /// <summary>
    /// Hidden rows stay in the list, dimmed to 40%, so they can be shown again.
    /// </summary>
    public double NameOpacity => _hidden ? 0.4 : 1.0;
    /// <summary>Sets the row's place in the list, which decides whether it can move up or down.</summary>
    public void Place(int index, int count)
    {
        // An unchanged place sends no notification, so re-placing the whole list refreshes only
        // the rows whose index or count changed.
        if (_index == index && _count == count) return;
        _index = index;
        _count = count;
        // A null property name refreshes every binding at once, since Number, CanUp and CanDown
        // all derive from index and count.
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(null));
    }
    /// <summary>Its place in the list, as a word, so a screen reader has something to tell the rows apart by.</summary>
    public string Number => (_index + 1).ToString(System.Globalization.CultureInfo.CurrentCulture);
    /// <summary>
    /// The first row, index 0, cannot move up, and Number shows it as 1.
    /// </summary>
    public bool CanUp => _index > 0;
    /// <summary>
    /// With count 3, the row at index 2 is last and cannot move down.
    /// </summary>
    public bool CanDown => _index < _count - 1;
    public event PropertyChangedEventHandler PropertyChanged;
}
