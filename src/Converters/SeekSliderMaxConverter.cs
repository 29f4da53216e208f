using System.Globalization;
using Avalonia.Data.Converters;

namespace Ameko.Converters;

/// <summary>The seek slider's maximum from the video's frame count: the last frame's index.</summary>
public class SeekSliderMaxConverter : IValueConverter {
	public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
		value is int frames ? Math.Max(frames - 1, 0) : 0;

	public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
		throw new NotSupportedException();
}
