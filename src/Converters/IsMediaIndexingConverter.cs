using System.Globalization;
using Avalonia.Data.Converters;

namespace Ameko.Converters;

/// <summary>
/// True when the first value is true and the second is not: the indexing bar shows while indexing
/// and no video is loaded yet, the seek slider while a video is loaded and none is indexing.
/// </summary>
public class IsMediaIndexingConverter : IMultiValueConverter {
	public object? Convert(IList<object?> values, Type targetType, object? parameter, CultureInfo culture) =>
		values.Count == 2 && values[0] is true && values[1] is not true;
}
