using System.Windows;
using System.Windows.Controls;
using Renteno.Config;
using Renteno.Helpers;
using Renteno.Storage;
using Renteno.ViewModels;

namespace Renteno.Views;

/// <summary>
/// The Library: its title, then the rows <see cref="LibraryRows"/> gives, each under its section's
/// title: the cards through the app's card template, the favourite people by name.
/// </summary>
public class LibraryView : UserControl
{
    /// <summary>A row's cards wrap onto further lines, each as wide as the app's poster cards.</summary>
    static readonly ItemsPanelTemplate Wrap = new(new FrameworkElementFactory(typeof(WrapPanel)));
    static readonly Style Slot = new(typeof(ContentPresenter))
    {
        Setters =
        {
            new Setter(WidthProperty, AuraLayout.CardWidth),
            new Setter(MarginProperty, new Thickness(0, 0, AuraLayout.CardGap, AuraLayout.CardRowGap)),
        },
    };

    readonly StackPanel _rows = new() { Margin = AuraLayout.PagePadding };

    public LibraryView()
    {
        Content = new ScrollViewer { Content = _rows, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
        // Subscribed only while loaded, so the static events do not keep a closed page alive; the
        // stores are read again on every Loaded.
        Loaded += (_, _) =>
        {
            FavoritesStore.Changed += OnFavoriteChanged;
            WatchStore.Changed += Build;
            LibraryOrder.Changed += Build;
            MenuLock.Changed += Build;
            Build();
        };
        Unloaded += (_, _) =>
        {
            FavoritesStore.Changed -= OnFavoriteChanged;
            WatchStore.Changed -= Build;
            LibraryOrder.Changed -= Build;
            MenuLock.Changed -= Build;
        };
    }

    void OnFavoriteChanged(string id, bool starred) => Build();

    void Build()
    {
        _rows.Children.Clear();
        _rows.Children.Add(Heading(NavRailControl.LabelFor(NavDestination.Library), 28));
        foreach (var (section, cards) in LibraryRows.Build())
        {
            _rows.Children.Add(Heading(LibrarySettingsView.SectionLabel(section), 18));
            if (section != LibrarySection.FavPeople)
            {
                _rows.Children.Add(new ItemsControl { ItemsSource = cards, ItemsPanel = Wrap, ItemContainerStyle = Slot });
                continue;
            }
            var names = new WrapPanel();
            foreach (var person in FavoritePeopleStore.All)
            {
                var name = AuraParts.LabelStack(person.Name, null, FontWeights.Normal);
                name.Margin = new Thickness(0, 0, AuraLayout.CardGap, AuraLayout.CardRowGap);
                names.Children.Add(name);
            }
            _rows.Children.Add(names);
        }
    }

    static TextBlock Heading(string text, double size)
    {
        var heading = new TextBlock { Text = text, FontSize = size, FontWeight = FontWeights.SemiBold, Margin = new Thickness(0, 0, 0, 12) };
        heading.SetResourceReference(TextBlock.ForegroundProperty, "Aura.Ink");
        return heading;
    }
}
