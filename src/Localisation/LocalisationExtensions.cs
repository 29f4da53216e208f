using Ameko.I18N;

namespace Ameko.Localisation;

/// <summary>
/// Looks up English text by its string-table key.
/// </summary>
public static class LocalisationExtensions {
	/// <summary>The text of <paramref name="key"/>, or the key itself when no table holds it.</summary>
	public static string ToLoc(this string key) =>
		Resources.ResourceManager.GetString(key) ?? key;
}

/// <summary>
/// The display languages the string tables are written in.
/// </summary>
public class LanguageProvider {
	/// <summary>A display language: its culture name and its name.</summary>
	public record Language(string Locale, string DisplayName);

	public IReadOnlyList<Language> AvailableLanguages { get; } = [new("en-US", "English (United States)")];
}
