using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Microsoft.Win32;
using Renteno.Storage;

namespace Renteno.Helpers;

/// <summary>
/// The theme state: the chosen mode, persisted, and the resources it paints with.
/// <see cref="Apply"/> copies one mode's role colours into the shared <c>Aura.*</c> keys and
/// the classic keys, and rebuilds the glow and fade brushes that depend on the mode.
/// </summary>
public static class AuraTheme
{
    /// <summary>
    /// Raised at the end of every Apply, after all resources are replaced, so handlers read the new
    /// mode's values.
    /// </summary>
    public static event Action? Changed;

    private static ThemeMode? _mode;

    /// <summary>
    /// Read lazily from storage on first access and cached; an unknown or missing stored word
    /// parses to Dark.
    /// </summary>
    public static ThemeMode Mode => _mode ??= Parse(SecureStorage.Shared.ThemeMode);

    /// <summary>The theme that is actually showing, <see cref="ThemeMode.System"/> resolved.</summary>
    public static bool IsLight => Resolve(Mode) == "Light";

    /// <summary>Call once at startup.</summary>
    public static void Initialize()
    {
        InstallFont();
        Apply();
        // Only a change of the OS colours matters, and only while following the OS.
        SystemEvents.UserPreferenceChanged += (_, e) =>
        {
            // General is accepted alongside Color because either category may carry the OS theme
            // switch.
            if ((e.Category == UserPreferenceCategory.Color ||
                 e.Category == UserPreferenceCategory.General) && Mode == ThemeMode.System)
                Application.Current?.Dispatcher.InvokeAsync(Apply);
        };
    }

    /// <summary>Switch, persist, repaint. Setting the same mode is a no-op.</summary>
    public static void Set(ThemeMode mode)
    {
        // Compares against the resolved property, so the first Set also loads the stored mode
        // before deciding it is a no-op.
        if (Mode == mode) return;
        _mode = mode;
        SecureStorage.Shared.ThemeMode = Word(mode);
        Apply();
    }

    /// <summary>
    /// Any mode not listed, Dark included, is stored as "dark", the same word Parse falls back to.
    /// </summary>
    public static string Word(ThemeMode mode) => mode switch
    {
        ThemeMode.System => "system",
        ThemeMode.Light => "light",
        ThemeMode.Oled => "oled",
        _ => "dark",
    };

    private static ThemeMode Parse(string? word) => word switch
    {
        "system" => ThemeMode.System,
        "light" => ThemeMode.Light,
        "oled" => ThemeMode.Oled,
        _ => ThemeMode.Dark,
    };

    /// <summary>
    /// The returned word is spliced into resource keys like "Aura.Light.Bg", so each result needs a
    /// full set of Aura.{word}.* resources.
    /// </summary>
    private static string Resolve(ThemeMode mode) => mode switch
    {
        ThemeMode.Light => "Light",
        ThemeMode.Oled => "Oled",
        ThemeMode.System => SystemIsLight() ? "Light" : "Dark",
        _ => "Dark",
    };

    private static bool SystemIsLight()
    {
        try
        {
            using var key = Registry.CurrentUser.OpenSubKey(
                @"Software\Microsoft\Windows\CurrentVersion\Themes\Personalize");
            // A missing key or a non-integer value counts as dark.
            return key?.GetValue("AppsUseLightTheme") is int v && v != 0;
        }
        catch (Exception) { return false; }   // no registry, treat as dark
    }

    // ---- applying ------------------------------------------------------------

    private static readonly string[] Roles =
    {
        "Bg", "Surf", "Surf2", "Ink", "Ink2", "Ink3", "Line", "GlassLine", "Chip", "Chip2",
        "Hov", "Placeholder", "OnBg", "OnInk", "Sheet", "Scrim", "Fade", "Side", "TitleBar",
        "PickerSelBg", "PickerSelRing", "PickerSelInk", "PickerHov", "PickerMenu",
        "PickerBorder", "PickerPhInk",
    };

    /// <summary>
    /// Does nothing before an Application exists; a missing Aura.{mode}.{role} resource throws from
    /// the cast.
    /// </summary>
    private static void Apply()
    {
        var r = Application.Current?.Resources;
        if (r is null) return;
        var key = Resolve(Mode);

        // A fresh frozen brush per role, replacing the resource itself so every dynamic
        // reference to it repaints.
        foreach (var role in Roles)
        {
            var brush = new SolidColorBrush((Color)r[$"Aura.{key}.{role}"]);
            brush.Freeze();
            r[$"Aura.{role}"] = brush;
        }

        // The classic keys, so one substitution repaints the lot.
        r["Bg"] = r["Aura.Bg"];
        r["Surface"] = r["Aura.Surf"];
        r["SurfaceHi"] = r["Aura.Surf2"];
        r["TextPrimary"] = r["Aura.Ink"];
        r["TextSecondary"] = r["Aura.Ink2"];
        r["Hairline"] = r["Aura.Line"];
        // Accent deliberately shares the ink colour rather than a brand colour.
        r["Accent"] = r["Aura.Ink"];

        r["Aura.HeroOpacity"] = (double)r[$"Aura.{key}.HeroO"];
        // An opacity in 0..1; the glow brushes turn it into an alpha byte, for example 0.35 gives
        // Math.Round(89.25) = 89.
        var glow = (double)r[$"Aura.{key}.Glow"];
        r["Aura.GlowOpacity"] = glow;
        r["Aura.AuraOpacity"] = (double)r[$"Aura.{key}.Aura"];

        r["Aura.IsLight"] = key == "Light";

        // The search picker's placeholder gradient and shadow colours, per mode.
        var placeholder = new LinearGradientBrush(
            (Color)r[$"Aura.{key}.PickerPhStart"], (Color)r[$"Aura.{key}.PickerPhEnd"],
            new Point(0, 0), new Point(1, 1));
        placeholder.Freeze();
        r["Aura.PickerPlaceholder"] = placeholder;
        r["Aura.PickerShadowColor"] = (Color)r[$"Aura.{key}.PickerShadow"];
        r["Aura.CategoryMenuShadowColor"] = (Color)r[$"Aura.{key}.CategoryMenuShadow"];

        // The page glows: the brand colours at the mode's glow opacity, fading to nothing.
        var start = (Color)r["BrandEndColor"];
        // The glow runs from the brand colour at the glow alpha to the same colour at alpha 0, so
        // it fades without shifting hue.
        var gradient = new RadialGradientBrush(
            Color.FromArgb((byte)Math.Round(glow * 255), start.R, start.G, start.B),
            Color.FromArgb(0, start.R, start.G, start.B));
        gradient.Freeze();
        r["Aura.PageGlow"] = gradient;

        var alt = (Color)r["BrandStartColor"];
        var gradientAlt = new RadialGradientBrush(
            Color.FromArgb((byte)Math.Round(glow * 255), alt.R, alt.G, alt.B),
            Color.FromArgb(0, alt.R, alt.G, alt.B));
        gradientAlt.Freeze();
        r["Aura.PageGlowAlt"] = gradientAlt;

        var fade = (Color)r[$"Aura.{key}.Fade"];
        // Alpha from a 0..1 fraction, for example Fade(0.75) is alpha 191 on the fade colour.
        Color Fade(double a) => Color.FromArgb((byte)Math.Round(a * 255), fade.R, fade.G, fade.B);

        // The hero backdrop's fade horizontally in the front, vertically on detail. The fade
        // colour is the page's own, so the end of the run reads as transparency; light gets
        // its own stops.
        var light = key == "Light";
        var horizontal = new GradientStopCollection();
        // Dark and OLED share these stops; light reaches transparent sooner, at 0.62 instead of
        // 0.70.
        if (!light)
        {
            horizontal.Add(new GradientStop(Fade(1), 0));
            horizontal.Add(new GradientStop(Fade(0.75), 0.30));
            horizontal.Add(new GradientStop(Fade(0), 0.70));
        }
        else
        {
            horizontal.Add(new GradientStop(Fade(1), 0));
            horizontal.Add(new GradientStop(Fade(0.88), 0.30));
            horizontal.Add(new GradientStop(Fade(0.6), 0.45));
            horizontal.Add(new GradientStop(Fade(0), 0.62));
        }
        var fadeH = new LinearGradientBrush(horizontal, new Point(0, 0), new Point(1, 0));
        fadeH.Freeze();
        r["Aura.HeroFadeH"] = fadeH;

        // The detail page's horizontal fade: the same brush in dark, a longer run in light.
        Brush detailH = fadeH;
        if (light)
        {
            var mirrored = new GradientStopCollection();
            mirrored.Add(new GradientStop(Fade(1), 0));
            mirrored.Add(new GradientStop(Fade(0.90), 0.35));
            mirrored.Add(new GradientStop(Fade(0.75), 0.55));
            mirrored.Add(new GradientStop(Fade(0.45), 0.72));
            mirrored.Add(new GradientStop(Fade(0), 0.88));

            var mirroredBrush = new LinearGradientBrush(mirrored, new Point(0, 0), new Point(1, 0));
            mirroredBrush.Freeze();
            detailH = mirroredBrush;
        }

        r["Aura.DetailFadeH"] = detailH;

        var vertical = new GradientStopCollection();
        if (!light)
        {
            // Top 40% stays clear in dark, 50% in light, before the fade builds to solid at the
            // bottom.
            vertical.Add(new GradientStop(Fade(0), 0.4));
            vertical.Add(new GradientStop(Fade(0.6), 0.7));
            vertical.Add(new GradientStop(Fade(1), 1));
        }
        else
        {
            vertical.Add(new GradientStop(Fade(0), 0.5));
            vertical.Add(new GradientStop(Fade(0.55), 0.78));
            vertical.Add(new GradientStop(Fade(1), 1));
        }
        var fadeV = new LinearGradientBrush(vertical, new Point(0, 0), new Point(0, 1));
        fadeV.Freeze();
        r["Aura.HeroFadeV"] = fadeV;

        Changed?.Invoke();
    }

    /// <summary>
    /// Makes the app's <c>AuraFont</c> resource the default font of text elements and text
    /// blocks, for every one whose <c>FontFamily</c> is left at its dependency default.
    /// </summary>
    private static void InstallFont()
    {
        // Without an AuraFont FontFamily resource the platform default font stays.
        if (Application.Current?.TryFindResource("AuraFont") is not FontFamily themed) return;

        // Re-registering on an already overridden property throws.
        try
        {
            // OverrideMetadata is per type and process wide, so this can succeed only once.
            TextElement.FontFamilyProperty.OverrideMetadata(
                typeof(TextElement), new FrameworkPropertyMetadata(themed));
            TextBlock.FontFamilyProperty.OverrideMetadata(
                typeof(TextBlock), new FrameworkPropertyMetadata(themed));
        }
        catch (ArgumentException)
        {
            // Already overridden, keep it.
        }
    }
}
