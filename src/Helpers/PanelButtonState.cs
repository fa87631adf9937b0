using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Renteno.Helpers;

/// <summary>
/// Keeps a button's lit state in step with its panel. The panel can close on its own, so the
/// flag reads live state rather than tracking toggles.
/// </summary>
public static class PanelButtonState
{
    /// <summary>
    /// The button's Tag mirrors the panel's Visibility; styles read Tag to light the button.
    /// </summary>
    public static void Track(Button button, UIElement panel) =>
        button.SetBinding(FrameworkElement.TagProperty, new Binding("Visibility")
        {
            Source = panel,
            Mode = BindingMode.OneWay,
        });

    /// <summary>
    /// Lit while any of the panels is up, for a button that owns several.
    /// </summary>
    public static void Track(Button button, params UIElement[] panels)
    {
        var binding = new MultiBinding { Converter = AnyVisible.Instance, Mode = BindingMode.OneWay };
        foreach (var p in panels)
            binding.Bindings.Add(new Binding("Visibility") { Source = p, Mode = BindingMode.OneWay });
        button.SetBinding(FrameworkElement.TagProperty, binding);
    }

    private sealed class AnyVisible : IMultiValueConverter
    {
        public static readonly AnyVisible Instance = new();

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) =>
            values.OfType<Visibility>().Any(v => v == Visibility.Visible) ? Visibility.Visible : Visibility.Collapsed;

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }
}
