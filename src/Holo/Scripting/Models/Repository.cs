namespace Holo.Scripting.Models;

/// <summary>
/// A package repository: its packages and the addresses of its sub-repositories.
/// </summary>
public class Repository {
	public string Name { get; set; } = string.Empty;
	public string Description { get; set; } = string.Empty;
	public string Maintainer { get; set; } = string.Empty;
	public bool IsBetaChannel { get; set; }
	public List<Package> Modules { get; set; } = [];

	/// <summary>
	/// Sub-repository addresses, relative to this repository's.
	/// </summary>
	public List<string> Repositories { get; set; } = [];

	/// <summary>
	/// The address the repository was loaded from.
	/// </summary>
	public string Url { get; set; } = string.Empty;
}
