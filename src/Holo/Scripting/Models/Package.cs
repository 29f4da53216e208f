using System.Text.Json.Serialization;

namespace Holo.Scripting.Models;

/// <summary>
/// What a package holds: a script the user runs, or a library other packages use.
/// </summary>
public enum PackageType {
	Script,
	Library,
}

/// <summary>
/// A script package, as a repository lists it and as the installed list keeps it.
/// </summary>
public class Package {
	public string Name { get; set; } = string.Empty;
	public string QualifiedName { get; set; } = string.Empty;
	public PackageType Type { get; set; }
	public Version Version { get; set; } = new(0, 0);
	public string Author { get; set; } = string.Empty;
	public string License { get; set; } = string.Empty;
	public string Description { get; set; } = string.Empty;

	/// <summary>
	/// Qualified names of the packages this one needs.
	/// </summary>
	public List<string> Dependencies { get; set; } = [];

	/// <summary>
	/// Address of the package's file (relative to its repository in the repository's JSON).
	/// </summary>
	public string Url { get; set; } = string.Empty;

	public string? ChangelogUrl { get; set; }
	public string? SourceUrl { get; set; }

	/// <summary>
	/// Name of the repository the package came from.
	/// </summary>
	public string Repository { get; set; } = string.Empty;

	[JsonIgnore] public bool HasChangelog => !string.IsNullOrEmpty(ChangelogUrl);

	/// <summary>
	/// Set by the package manager: the store holds a newer version than the installed one.
	/// </summary>
	[JsonIgnore] public bool UpdateAvailable { get; set; }
}
