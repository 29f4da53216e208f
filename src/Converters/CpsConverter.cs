using System.Globalization;
using AssCS;
using Avalonia.Data.Converters;
using Avalonia.Media;
using Holo.Configuration;

namespace Ameko.Converters;

/// <summary>
/// The CPS cell of the events grid, from the event, its <see cref="Event.Cps"/> (bound so the cell follows
/// edits) and the tab's <see cref="CpsRules"/>: the count under the rules as text, or, for a brush, a mark
/// when the count is past the threshold.
/// </summary>
public class CpsConverter : IMultiValueConverter {
	private static readonly IBrush Mark = new SolidColorBrush(Avalonia.Media.Color.FromArgb(0x90, 0xE0, 0x30, 0x30));

	public object? Convert(IList<object?> values, Type targetType, object? parameter, CultureInfo culture) {
		if (values[0] is not Event e) return null;
		var rules = values[2] as CpsRules;
		if (targetType == typeof(IBrush)) return rules?.IsOver(e) == true ? Mark : null;
		return (rules?.Count(e) ?? e.Cps).ToString(culture);
	}
}
