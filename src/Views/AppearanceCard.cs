using System;
using System.Globalization;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using Renteno.Config;
using Renteno.Helpers;
using Renteno.Iptv;
using Renteno.Storage;
using ThemeMode = Renteno.Helpers.ThemeMode;

namespace Renteno.Views;

/// <summary>
/// The appearance group as an inline card: an APPEARANCE header, the theme, then the live TV
/// poster format and whether live channels show their names, each a row of choices.
/// </summary>
public class AppearanceCard : UserControl
{
    public AppearanceCard()
    {
        AuraStrings s = AuraStrings.Ui;
        Content = new StackPanel
        {
            Children =
            {
                // Upper-cased with the UI culture so the header follows that language's casing rules.
                new TextBlock { Text = s.Appearance.ToUpper(CultureInfo.CurrentUICulture), Margin = new Thickness(0, 0, 0, 8) },
                Choices(AuraTheme.Mode, AuraTheme.Set, (ThemeMode.System, s.ThemeSystem), (ThemeMode.Dark, s.ThemeDark),
                    (ThemeMode.Light, s.ThemeLight), (ThemeMode.Oled, s.ThemeOled)),
                AuraParts.LabelStack(s.LiveFormat, null, FontWeights.Medium),
                Choices(IptvStore.LiveFormat, f => IptvStore.LiveFormat = f, (IptvLiveFormat.Portrait, s.FormatPortrait),
                    (IptvLiveFormat.Landscape, s.FormatLandscape), (IptvLiveFormat.Square, s.FormatSquare)),
                Choices(IptvStore.LiveNames, on => IptvStore.LiveNames = on, (true, s.LabelBelow), (false, s.LabelHidden)),
            },
        };
    }

    /// <summary>A row of pills, the current choice lit; a click stores its choice and moves the light to it.</summary>
    private WrapPanel Choices<T>(T current, Action<T> choose, params (T Value, string Label)[] options)
    {
        WrapPanel row = new() { Margin = new Thickness(0, 8, 0, 16) };
        foreach ((T value, string label) in options)
        {
            Button pill = new()
            {
                Style = (Style)FindResource("IptvPill"),
                Content = label,
                Tag = Equals(value, current) ? "on" : null,
            };
            AutomationProperties.SetName(pill, label);
            pill.Click += (_, _) =>
            {
                choose(value);
                foreach (Button other in row.Children) other.Tag = other == pill ? "on" : null;
            };
            row.Children.Add(pill);
        }
        return row;
    }
}
