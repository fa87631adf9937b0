using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Renteno.Helpers;

/// <summary>Maps a scale factor (1.0 = designed size) onto the current tile width.</summary>
public sealed class CardWidthConverter : IValueConverter
{
	private const double TileW = 132;
	public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		=> TileW * (value is double f && f > 0 ? f : 1);
	public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		=> throw new NotSupportedException();
}

/// <summary>Scales the comma-separated numbers in the parameter by the scale
/// factor times <see cref="Factor"/>, returned as a Thickness, a CornerRadius
/// or a plain number, whichever the target asks for.</summary>
public sealed class CardScaleConverter : IValueConverter
{
	/// <summary>
	/// Equal to 33/26 within double precision.
	/// </summary>
	public const double Factor = 1.2692307692307692;
	public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
	{
		// Example: scale 1.0 turns parameter "10" into 10 × 1.2692 ≈ 12.69.
		var scale = (value is double f && f > 0 ? f : 1) * Factor;
		// A missing parameter reads as "0", so the result is zero-sized.
		var parts = (parameter?.ToString() ?? "0").Split(',');
		// Parameters are parsed in the invariant culture, so decimals must use a dot; a bad number
		// throws.
		double N(int i) => double.Parse(parts[i], CultureInfo.InvariantCulture) * scale;
		if (targetType == typeof(Thickness))
			return parts.Length == 4 ? new Thickness(N(0), N(1), N(2), N(3))
				: parts.Length == 2 ? new Thickness(N(0), N(1), N(0), N(1))
				: new Thickness(N(0));
		if (targetType == typeof(CornerRadius))
			return parts.Length == 4 ? new CornerRadius(N(0), N(1), N(2), N(3)) : new CornerRadius(N(0));
		// Any other target type gets the first number scaled.
		return N(0);
	}
	public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		=> throw new NotSupportedException();
}

/// <summary>
/// Grows the value's top-left corner radius by the offset given as parameter
/// and returns it for all four corners; a sharp corner stays sharp.
/// </summary>
public sealed class CornerOffsetConverter : IValueConverter
{
	public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
	{
		var tl = value is CornerRadius cr ? cr.TopLeft : 0;
		var off = double.Parse(parameter?.ToString() ?? "0", CultureInfo.InvariantCulture);
		// A zero or negative top-left gives 0, so the offset never rounds a square corner.
		return new CornerRadius(tl > 0 ? tl + off : 0);
	}
	public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		=> throw new NotSupportedException();
}
