/*
 * A framework element that draws a path string in a 24-unit square. Every property is registered
 * with AffectsRender, so any change re-renders. OnRender scales the square uniformly to the
 * smaller side, centres it, and draws geometry taken from the AuraGeometry cache. DuoData switches
 * to two passes: a filled sub-path, then the stroked main path.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace Renteno.Helpers;

// A 24×24-viewBox stroked icon drawn with DrawingContext: scale-to-fit, round
// caps/joins. A DuoData sub-path is filled with Fill at the same transform while
// the main path is only stroked.
public sealed class AuraIcon : FrameworkElement {
	/// <summary>
	/// With null or empty Data, OnRender draws nothing.
	/// </summary>
	public static readonly DependencyProperty DataProperty = DependencyProperty.Register(
		nameof(Data), typeof(string), typeof(AuraIcon),
		new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
	public static readonly DependencyProperty StrokeProperty = DependencyProperty.Register(
		nameof(Stroke), typeof(Brush), typeof(AuraIcon),
		new FrameworkPropertyMetadata(Brushes.White, FrameworkPropertyMetadataOptions.AffectsRender));
	public static readonly DependencyProperty FillProperty = DependencyProperty.Register(
		nameof(Fill), typeof(Brush), typeof(AuraIcon),
		new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
	public static readonly DependencyProperty DuoDataProperty = DependencyProperty.Register(
		nameof(DuoData), typeof(string), typeof(AuraIcon),
		new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
	/// <summary>
	/// Measured in 24-unit space; the pen sits inside the scale transform, so a 48px icon with
	/// width 2 draws 4px lines.
	/// </summary>
	public static readonly DependencyProperty StrokeWidthProperty = DependencyProperty.Register(
		nameof(StrokeWidth), typeof(double), typeof(AuraIcon),
		new FrameworkPropertyMetadata(2.0, FrameworkPropertyMetadataOptions.AffectsRender));

	public string? Data { get => (string?)GetValue(DataProperty); set => SetValue(DataProperty, value); }
	public Brush? Stroke { get => (Brush?)GetValue(StrokeProperty); set => SetValue(StrokeProperty, value); }
	public Brush? Fill { get => (Brush?)GetValue(FillProperty); set => SetValue(FillProperty, value); }
	public string? DuoData { get => (string?)GetValue(DuoDataProperty); set => SetValue(DuoDataProperty, value); }
	public double StrokeWidth { get => (double)GetValue(StrokeWidthProperty); set => SetValue(StrokeWidthProperty, value); }

	protected override Size MeasureOverride(Size availableSize) {
		// availableSize is ignored: with no Width the icon is 24, and with no Height it matches
		// the width, e.g. Width 18 gives 18×18.
		double s = double.IsNaN(Width) ? 24 : Width;
		return new Size(s, double.IsNaN(Height) ? s : Height);
	}

	protected override void OnRender(DrawingContext dc) {
		if (string.IsNullOrEmpty(Data) || ActualWidth <= 0 || ActualHeight <= 0) return;
		// For a 48×32 element, scale is 32/24 and the square is 32 wide, so ox is 8 and oy is 0.
		double scale = Math.Min(ActualWidth, ActualHeight) / 24.0;
		Geometry geo = AuraGeometry.Parse(Data);
		double ox = (ActualWidth - 24 * scale) / 2, oy = (ActualHeight - 24 * scale) / 2;
		dc.PushTransform(new MatrixTransform(scale, 0, 0, scale, ox, oy));
		Pen? pen = null;
		// A null Stroke or a width of zero or less leaves no pen, so only the fill is drawn.
		if (Stroke is { } s && StrokeWidth > 0) {
			pen = new Pen(s, StrokeWidth) { StartLineCap = PenLineCap.Round, EndLineCap = PenLineCap.Round, LineJoin = PenLineJoin.Round };
			pen.Freeze();
		}
		if (!string.IsNullOrEmpty(DuoData)) {
			// The fill is drawn first so the stroke lies on top; a null Fill skips the sub-path.
			if (Fill is { } f) dc.DrawGeometry(f, null, AuraGeometry.Parse(DuoData));
			dc.DrawGeometry(null, pen, geo);
		}
		else {
			// Without DuoData, Fill paints the main path itself.
			dc.DrawGeometry(Fill, pen, geo);
		}
		// Matches the PushTransform above.
		dc.Pop();
	}

	// Hit-test the whole element area, not just the painted paths.
	protected override HitTestResult? HitTestCore(PointHitTestParameters hitTestParameters) {
		// RenderSize starts at the origin, so transparent corners also register hits.
		if (new Rect(RenderSize).Contains(hitTestParameters.HitPoint))
			return new PointHitTestResult(this, hitTestParameters.HitPoint);
		return null;
	}
}
