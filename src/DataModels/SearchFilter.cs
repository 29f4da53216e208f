using AssCS;

namespace Ameko.DataModels;

/// <summary>
/// A field of an event that search, select and sort look at; <see cref="None"/> is no field.
/// </summary>
public enum SearchFilter {
	Text,
	StrippedText,
	Style,
	Actor,
	Effect,
	Comment,
	Start,
	End,
	None,
}

/// <summary>
/// Reads the field a <see cref="SearchFilter"/> names from an event.
/// </summary>
public static class SearchFilterExtensions {
	/// <summary>The field of <paramref name="e"/> that <paramref name="filter"/> names, as a sort key.</summary>
	public static IComparable Key(this SearchFilter filter, Event e) => filter switch {
		SearchFilter.Text => e.Text,
		SearchFilter.StrippedText => e.GetStrippedText(),
		SearchFilter.Style => e.Style,
		SearchFilter.Actor => e.Actor,
		SearchFilter.Effect => e.Effect,
		SearchFilter.Comment => e.IsComment,
		SearchFilter.Start => e.Start.TotalMilliseconds,
		SearchFilter.End => e.End.TotalMilliseconds,
		_ => 0,
	};

	/// <summary>True when the field of <paramref name="e"/> holds <paramref name="query"/>, case ignored.</summary>
	public static bool Matches(this SearchFilter filter, Event e, string query) =>
		filter.Key(e) is string field && field.Contains(query, StringComparison.CurrentCultureIgnoreCase);
}
