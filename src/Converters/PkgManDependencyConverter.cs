/*
 * Shows a bound package's dependencies as one comma-separated string. It converts one way only.
 */
using System.Globalization;
using Avalonia;
using Avalonia.Data.Converters;
using Holo.Scripting.Models;

namespace Ameko.Converters;

/// <summary>
/// A package's dependencies as one comma-separated line.
/// </summary>
public class PkgManDependencyConverter : IValueConverter {
	/// <summary>
	/// A value that is not a package gives UnsetValue, so the binding uses its fallback or default.
	/// </summary>
	public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
		value is Package package ? string.Join(", ", package.Dependencies) : AvaloniaProperty.UnsetValue;

	public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
		throw new NotSupportedException();
}
