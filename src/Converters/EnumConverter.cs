using System.Globalization;
using Avalonia.Data;
using Avalonia.Data.Converters;

namespace Ameko.Converters;

/// <summary>
/// Radio button ⇄ enum value: checked when the bound value is the parameter; checking it sets the
/// bound value to the parameter.
/// </summary>
public class EnumConverter : IValueConverter {
	public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
		value is not null && value.Equals(parameter);

	public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
		value is true ? parameter : BindingOperations.DoNothing;
}
