using System.IO.Abstractions;
using System.Text.Json;
using System.Text.Json.Serialization;
using AssCS;
using Holo.Models;
using ReactiveUI;

namespace Holo.Configuration;

/// <summary>
/// The program's configuration, kept across starts as JSON in the config folder (configuration.json).
/// A project's own settings, where it sets them, come before these.
/// </summary>
public partial class GlobalConfiguration : ReactiveObject {
	[Reactive] public partial int CpsWarnThreshold { get; set; } = 18;
	[Reactive] public partial bool CpsIncludesWhitespace { get; set; }
	[Reactive] public partial bool CpsIncludesPunctuation { get; set; }
	[Reactive] public partial bool UseSoftLinebreaks { get; set; }
	[Reactive] public partial bool LineWidthIncludesWhitespace { get; set; }
	[Reactive] public partial bool LineWidthIncludesPunctuation { get; set; }
	[Reactive] public partial int DefaultLayer { get; set; }
	[Reactive] public partial string Culture { get; set; } = "en-US";
	[Reactive] public partial string SpellcheckCulture { get; set; } = "en_US";
	[Reactive] public partial RichPresenceLevel RichPresenceLevel { get; set; }
	[Reactive] public partial PropagationScope PropagationScope { get; set; }
	[Reactive] public partial SaveFramesLocation SaveFrames { get; set; }
	[Reactive] public partial bool AutosaveEnabled { get; set; }
	/// <summary>Seconds between autosaves.</summary>
	[Reactive] public partial int AutosaveInterval { get; set; } = 60;
	[Reactive] public partial int IndexCacheExpiration { get; set; } = 7;
	[Reactive] public partial bool AutoloadAudioTracks { get; set; } = true;
	[Reactive] public partial TimingMode TimingMode { get; set; }
	[Reactive] public partial Theme Theme { get; set; }
	[Reactive] public partial double EditorFontSize { get; set; } = 14;
	[Reactive] public partial double GridFontSize { get; set; } = 14;
	[Reactive] public partial double ReferenceFontSize { get; set; } = 14;
	[Reactive] public partial int GridPadding { get; set; } = 2;
	/// <summary>Base address of the server the spellcheck dictionaries are downloaded from; null for none.</summary>
	[Reactive] public partial string? DictionaryServerUrl { get; set; }

	/// <summary>The program's folder in the user's config folder: every file it keeps for the user is there.</summary>
	public static string Folder => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ameko");

	public static string FilePath => Path.Combine(Folder, "configuration.json");

	private static readonly JsonSerializerOptions Json = new() { WriteIndented = true, PropertyNameCaseInsensitive = true, Converters = { new JsonStringEnumConverter() } };

	/// <summary>The saved configuration, or the defaults when none is saved.</summary>
	public static GlobalConfiguration Load(IFileSystem fs) =>
		fs.File.Exists(FilePath) ? JsonSerializer.Deserialize<GlobalConfiguration>(fs.File.ReadAllText(FilePath), Json) ?? new() : new();

	public void Save(IFileSystem fs) {
		fs.Directory.CreateDirectory(Path.GetDirectoryName(FilePath)!);
		fs.File.WriteAllText(FilePath, JsonSerializer.Serialize(this, Json));
	}
}

/// <summary>How the CPS of an event is counted, and past which value it is marked.</summary>
public record CpsRules(int Threshold, bool IncludesWhitespace, bool IncludesPunctuation) {
	public int Count(Event e) => e.GetCps(IncludesWhitespace, IncludesPunctuation);
	public bool IsOver(Event e) => Count(e) > Threshold;
}

/// <summary>A spellcheck language: its dictionary's locale (file name) and its name.</summary>
public record SpellcheckLanguage(string Locale, string Name);

/// <summary>
/// The spellcheck dictionaries: Hunspell files (locale.aff and locale.dic) in the dictionaries folder of
/// the config folder, downloaded from the dictionary server.
/// </summary>
public static class Dictionaries {
	private static readonly HttpClient Http = new();

	public static IReadOnlyList<SpellcheckLanguage> Languages { get; } = [
		new("en_US", "English (United States)"), new("en_GB", "English (United Kingdom)"), new("fr_FR", "Français (France)"),
		new("de_DE", "Deutsch (Deutschland)"), new("es_ES", "Español (España)"),
	];

	public static string Folder => Path.Combine(GlobalConfiguration.Folder, "dictionaries");

	private static readonly string[] Extensions = [".aff", ".dic"];

	public static bool IsInstalled(IFileSystem fs, string locale) =>
		Extensions.All(x => fs.File.Exists(Path.Combine(Folder, locale + x)));

	/// <summary>
	/// Fetches the dictionary of <paramref name="locale"/> from <paramref name="serverUrl"/> and installs it;
	/// nothing is written unless every file arrives.
	/// </summary>
	public static async Task DownloadAsync(IFileSystem fs, string? serverUrl, string locale) {
		if (string.IsNullOrEmpty(serverUrl)) throw new InvalidOperationException("No dictionary server is configured.");
		var files = new List<(string Name, byte[] Data)>();
		foreach (var x in Extensions)
			files.Add((locale + x, await Http.GetByteArrayAsync(new Uri(new Uri(serverUrl.TrimEnd('/') + "/"), locale + x))));
		fs.Directory.CreateDirectory(Folder);
		foreach (var (name, data) in files) fs.File.WriteAllBytes(Path.Combine(Folder, name), data);
	}
}
