using System.Globalization;
using Avalonia.Data.Converters;
using Holo.Scripting.Models;

namespace Ameko.Converters;

/// <summary>
/// True when a newer version of the package is in the store: shows the update mark.
/// </summary>
public class PkgManUpToDateConverter : IValueConverter {
	public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
		value is Package { UpdateAvailable: true };

	public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
		throw new NotSupportedException();
}
