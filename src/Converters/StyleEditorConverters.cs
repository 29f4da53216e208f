using System.Globalization;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Media;

namespace Ameko.Converters;

/// <summary>
/// An ASS colour as a brush. Parameter "true" shows its alpha (ASS alpha 0 is opaque); otherwise opaque.
/// </summary>
public class StyleColorConverter : IValueConverter {
	public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
		value is AssCS.Color c
			? new SolidColorBrush(Color.FromArgb(
				bool.TryParse(parameter?.ToString(), out var alpha) && alpha ? (byte)(255 - c.Alpha) : (byte)255,
				c.Red, c.Green, c.Blue))
			: null;

	public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
		throw new NotSupportedException();
}

/// <summary>
/// Checks the radio button whose parameter equals the bound number; checking one writes its number back.
/// </summary>
public class StyleAlignmentConverter : IValueConverter {
	public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
		value?.ToString() == parameter?.ToString();

	public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
		value is true && int.TryParse(parameter?.ToString(), out var n) ? n : BindingOperations.DoNothing;
}

/// <summary>
/// The border style radio buttons (1, 3, 4): the same rule as the alignment ones.
/// </summary>
public class StyleBorderBoxConverter : StyleAlignmentConverter;

/// <summary>
/// A section's border: its foreground colour, faded to a quarter.
/// </summary>
public class HccBorderConverter : IValueConverter {
	public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
		value is ISolidColorBrush b ? new SolidColorBrush(b.Color, b.Opacity * 0.25) : value;

	public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
		throw new NotSupportedException();
}

/// <summary>
/// True shows the colour spectrum as a ring, false as a box.
/// </summary>
public class ColorRingConverter : IValueConverter {
	public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
		value is true ? ColorSpectrumShape.Ring : ColorSpectrumShape.Box;

	public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
		value is ColorSpectrumShape.Ring;
}
