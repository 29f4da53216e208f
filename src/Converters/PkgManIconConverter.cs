using System.Globalization;
using Avalonia.Data.Converters;
using Avalonia.Media;
using Holo.Scripting.Models;
using Material.Icons;

namespace Ameko.Converters;

/// <summary>
/// A package type's icon: the icon kind for a <c>MaterialIcon</c>, a drawn image for an <c>Image</c>.
/// </summary>
public class PkgManIconConverter : IValueConverter {
	public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) {
		if (value is not PackageType type) return null;
		var kind = type == PackageType.Library ? MaterialIconKind.Bookshelf : MaterialIconKind.Script;
		if (targetType.IsAssignableFrom(typeof(MaterialIconKind))) return kind;
		return new DrawingImage(new GeometryDrawing {
			Geometry = Geometry.Parse(MaterialIconDataProvider.GetData(kind)),
			Brush = Brushes.Gray,
		});
	}

	public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
		throw new NotSupportedException();
}
