using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace Renteno.Helpers;

// Small shared building blocks, declared once rather than rebuilt per page.
public static class AuraParts {
	// Hairline separator between content blocks (10px horizontal inset).
	public static Border Hairline() {
		var rule = new Border { Height = 1, Margin = new Thickness(10, 0, 10, 0), IsHitTestVisible = false };
		// A resource reference, so the line follows theme changes at runtime.
		rule.SetResourceReference(Border.BackgroundProperty, "Aura.Line");
		return rule;
	}

	// Favorite hearts: filled with the brand gradient, or outlined once unfavorited.
	public static void PaintFavoriteHeart(AuraIcon heart, bool on) {
		if (on) {
			heart.SetResourceReference(AuraIcon.FillProperty, "BrandGradient");
			heart.SetResourceReference(AuraIcon.StrokeProperty, "BrandGradient");
		} else {
			// Clearing Fill removes the local value set by the on branch, so it doesn't stay
			// filled.
			heart.Fill = null;
			heart.SetResourceReference(AuraIcon.StrokeProperty, "Aura.Ink");
		}
	}

	public static AuraIcon Icon(string path, double size, double stroke, string brushKey = "Aura.Ink") {
		var icon = new AuraIcon { Data = path, Width = size, Height = size, StrokeWidth = stroke, VerticalAlignment = VerticalAlignment.Center };
		icon.SetResourceReference(AuraIcon.StrokeProperty, brushKey);
		return icon;
	}

	// An editor row's icon button: Aura.SquareIconButton for the move arrows, the borderless
	// Aura.PlainIconButton for the lock and eye. The stroke follows the button's foreground, so the
	// icon tracks the style's enabled, hover and pressed colours.
	public static Button IconButton(string path, double size, double stroke, string label, bool enabled, Action onClick, bool plain) {
		var icon = new AuraIcon { Data = path, Width = size, Height = size, StrokeWidth = stroke };
		var button = new Button { Content = icon, IsEnabled = enabled,
			Style = (Style)Application.Current.Resources[plain ? "Aura.PlainIconButton" : "Aura.SquareIconButton"] };
		icon.SetBinding(AuraIcon.StrokeProperty, new Binding(nameof(Button.Foreground)) { Source = button });
		AutomationProperties.SetName(button, label);
		button.Click += (_, _) => onClick();
		return button;
	}

	public static Border IconTile(string path) {
		var tile = new Border {
			Width = 36, Height = 36, Margin = new Thickness(0, 0, 14, 0),
			VerticalAlignment = VerticalAlignment.Center,
			CornerRadius = (CornerRadius)Application.Current.Resources["Radius.Tile"]
		};
		tile.Child = Icon(path, 18, 2);
		tile.SetResourceReference(Border.BackgroundProperty, "Aura.Surf2");
		return tile;
	}

	public static Border CheckDisc() {
		// The check is always white whatever the theme.
		var mark = new AuraIcon { Data = "M5 12l5 5 9-10", Width = 14, Height = 14, StrokeWidth = 3, Stroke = Brushes.White };
		var disc = new Border {
			Width = 26, Height = 26, CornerRadius = new CornerRadius(13),
			VerticalAlignment = VerticalAlignment.Center,
			Background = (Brush)Application.Current.Resources["BrandGradient"],
			Child = mark
		};
		return disc;
	}

	// Label + hint stack used by every Aura settings row stack.
	public static StackPanel LabelStack(string label, string hint, FontWeight weight, string? labelName = null) {
		var stack = new StackPanel { VerticalAlignment = VerticalAlignment.Center };
		var lbl = new TextBlock { Text = label, FontSize = 15.5, FontWeight = weight, TextTrimming = TextTrimming.CharacterEllipsis };
		// Name is set only when given, so unnamed rows don't collide in a name scope.
		if (labelName != null) lbl.Name = labelName;
		lbl.SetResourceReference(TextBlock.ForegroundProperty, "Aura.Ink");
		stack.Children.Add(lbl);
		// A null or empty hint adds no second line, which leaves the label centered alone.
		if (!string.IsNullOrEmpty(hint)) {
			var sub = new TextBlock { Text = hint, FontSize = 12.5, Margin = new Thickness(0, 2, 0, 0), TextTrimming = TextTrimming.CharacterEllipsis };
			sub.SetResourceReference(TextBlock.ForegroundProperty, "Aura.Ink2");
			stack.Children.Add(sub);
		}
		return stack;
	}

	public static DropShadowEffect PickerShadow(FrameworkElement scope) => MenuShadow(scope, "Aura.PickerShadowColor", 16, 8);
	public static DropShadowEffect CategoryMenuShadow(FrameworkElement scope) => MenuShadow(scope, "Aura.CategoryMenuShadowColor", AuraLayout.CategoryMenuShadowBlur, AuraLayout.CategoryMenuShadowDepth);

	private static DropShadowEffect MenuShadow(FrameworkElement scope, string colorKey, double blur, double depth) {
		// A missing key or a non-Color resource falls back to opaque black.
		Color c = scope.TryFindResource(colorKey) is Color ink ? ink : Colors.Black;
		// A new effect per call, so each panel keeps the color of its own theme scope.
		return new DropShadowEffect { Color = Color.FromRgb(c.R, c.G, c.B), Opacity = c.A / 255.0, BlurRadius = blur, ShadowDepth = depth, Direction = 270 };
	}
}
