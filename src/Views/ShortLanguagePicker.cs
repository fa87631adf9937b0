/*
 * Wraps a ShortLanguages list for a dropdown, starting on the picked code, then the list's
 * default, then the first item, and notifying bindings whenever a different instance is selected.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Renteno.Network;

namespace Renteno.Views;

/// <summary>A short-language switcher shaped for the shared dropdown.</summary>
public sealed class ShortLanguagePicker(ShortLanguages list, string picked) : INotifyPropertyChanged
{
    private ShortLanguage _selected = list.Items.FirstOrDefault(l => l.Code == picked)
                                      ?? list.Items.FirstOrDefault(l => l.Code == list.Default)
                                      ?? list.Items[0];

    public IReadOnlyList<ShortLanguage> Items { get; } = list.Items;

    public ShortLanguage Selected
    {
        get => _selected;
        set
        {
            // Compares by reference, so an equal but distinct instance still counts as a change.
            if (ReferenceEquals(_selected, value)) return;
            _selected = value;
            // A null property name tells bindings every property changed, which also refreshes
            // Label.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(null));
        }
    }

    public string Label => Selected.Name;

    public event PropertyChangedEventHandler? PropertyChanged;
}
