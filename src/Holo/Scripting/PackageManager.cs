using System.Collections.ObjectModel;
using System.IO.Abstractions;
using System.Text.Json;
using System.Text.Json.Serialization;
using Holo.Configuration;
using Holo.Scripting.Models;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace Holo.Scripting;

/// <summary>
/// Loads the package repositories, and installs, updates and uninstalls script packages into the scripts folder.
/// The repository list (<c>pkgman.json</c>) and the installed list (<c>installed.json</c>) are kept as JSON
/// under the user's config folder.
/// </summary>
public class PackageManager {
	private static readonly HttpClient SharedClient = new();
	private static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web) {
		WriteIndented = true,
		Converters = { new JsonStringEnumConverter() },
	};

	private readonly IFileSystem _fs;
	private readonly ILogger _log = NullLogger<PackageManager>.Instance;
	private readonly string _settingsPath;
	private readonly string _installedPath;
	private readonly Settings _settings;

	/// <summary>
	/// The persisted settings: the base repository's address and the repositories the user added.
	/// </summary>
	public sealed class Settings {
		public string? BaseRepositoryUrl { get; set; }
		public List<string> Repositories { get; set; } = [];
	}

	public PackageManager(IFileSystem fs) {
		_fs = fs;
		var dir = GlobalConfiguration.Folder;
		ScriptsFolder = fs.Path.Combine(dir, "scripts");
		_settingsPath = fs.Path.Combine(dir, "pkgman.json");
		_installedPath = fs.Path.Combine(dir, "installed.json");
		_settings = Read<Settings>(_settingsPath) ?? new Settings();
		InstalledPackages = new(Read<List<Package>>(_installedPath) ?? []);
	}

	public string ScriptsFolder { get; }
	public ObservableCollection<Repository> Repositories { get; } = [];
	public ObservableCollection<Package> StorePackages { get; } = [];
	public ObservableCollection<Package> InstalledPackages { get; }

	/// <summary>
	/// Addresses of the repositories the user added (the base repository is not among them).
	/// </summary>
	public IReadOnlyList<string> RepositoryUrls => _settings.Repositories;

	/// <summary>
	/// Reloads every repository and its sub-repositories; one that fails is logged and left out.
	/// </summary>
	public async Task RefreshAsync() {
		var loaded = new List<Repository>();
		var seen = new HashSet<string>();
		if (_settings.BaseRepositoryUrl is { } baseUrl)
			await LoadAsync(baseUrl, loaded, seen);
		foreach (var url in _settings.Repositories.ToList())
			await LoadAsync(url, loaded, seen);
		Repositories.Clear();
		StorePackages.Clear();
		foreach (var repo in loaded) {
			Repositories.Add(repo);
			foreach (var package in repo.Modules) StorePackages.Add(package);
		}
		MarkUpdates();
	}

	/// <summary>
	/// Loads the repository at <paramref name="url"/> and, if it answers, keeps it in the list.
	/// </summary>
	/// <returns>False when the address is already listed or does not answer with a repository.</returns>
	public async Task<bool> AddRepositoryAsync(string url) {
		url = url.Trim();
		var loaded = new List<Repository>();
		if (url == _settings.BaseRepositoryUrl || _settings.Repositories.Contains(url)
			|| !await LoadAsync(url, loaded, [.. Repositories.Select(r => r.Url)]))
			return false;
		_settings.Repositories.Add(url);
		Write(_settingsPath, _settings);
		foreach (var repo in loaded) {
			Repositories.Add(repo);
			foreach (var package in repo.Modules) StorePackages.Add(package);
		}
		MarkUpdates();
		return true;
	}

	/// <summary>
	/// Drops a repository the user added from the list, then reloads the rest.
	/// </summary>
	public async Task RemoveRepositoryAsync(Repository repository) {
		if (!_settings.Repositories.Remove(repository.Url)) return;
		Write(_settingsPath, _settings);
		await RefreshAsync();
	}

	/// <summary>
	/// Downloads the package and the dependencies not yet installed into the scripts folder.
	/// Nothing is installed when a dependency is not in the store or a download fails.
	/// </summary>
	public async Task<bool> InstallAsync(Package package) {
		var wanted = new List<Package>();
		if (!Gather(package, wanted)) return false;
		var files = new List<(Package Package, byte[] Data)>();
		foreach (var p in wanted) {
			try {
				files.Add((p, await SharedClient.GetByteArrayAsync(p.Url)));
			}
			catch (Exception e) {
				_log.LogWarning(e, "Download of {Package} from {Url} failed", p.QualifiedName, p.Url);
				return false;
			}
		}
		_fs.Directory.CreateDirectory(ScriptsFolder);
		foreach (var (p, data) in files) {
			if (Installed(p.QualifiedName) is { } old) {
				_fs.File.Delete(FilePath(old));
				InstalledPackages[InstalledPackages.IndexOf(old)] = p;
			}
			else InstalledPackages.Add(p);
			_fs.File.WriteAllBytes(FilePath(p), data);
		}
		Write(_installedPath, InstalledPackages);
		MarkUpdates();
		return true;
	}

	/// <summary>
	/// Replaces an installed package with the store's newer version, if there is one.
	/// </summary>
	public async Task<bool> UpdateAsync(Package installed) =>
		Newer(installed) is { } newer && await InstallAsync(newer);

	/// <summary>
	/// Updates every installed package the store holds in a newer version.
	/// </summary>
	public async Task<bool> UpdateAllAsync() {
		var ok = true;
		foreach (var installed in InstalledPackages.Where(p => p.UpdateAvailable).ToList())
			ok &= await UpdateAsync(installed);
		return ok;
	}

	/// <summary>
	/// Removes an installed package and its file.
	/// </summary>
	public void Uninstall(Package installed) {
		if (!InstalledPackages.Remove(installed)) return;
		_fs.File.Delete(FilePath(installed));
		Write(_installedPath, InstalledPackages);
		MarkUpdates();
	}

	/// <summary>
	/// Where an installed package's file lives.
	/// </summary>
	public string FilePath(Package package) =>
		_fs.Path.Combine(ScriptsFolder, package.QualifiedName + _fs.Path.GetExtension(new Uri(package.Url).AbsolutePath));

	private Package? Installed(string qualifiedName) =>
		InstalledPackages.FirstOrDefault(p => p.QualifiedName == qualifiedName);

	private Package? Newer(Package installed) => StorePackages
		.Where(p => p.QualifiedName == installed.QualifiedName && p.Version > installed.Version)
		.MaxBy(p => p.Version);

	private bool Gather(Package package, List<Package> wanted) {
		if (wanted.Contains(package)) return true;
		wanted.Add(package);
		foreach (var name in package.Dependencies) {
			if (Installed(name) is not null || wanted.Any(p => p.QualifiedName == name)) continue;
			var dependency = StorePackages.FirstOrDefault(p => p.QualifiedName == name);
			if (dependency is null) {
				_log.LogWarning("{Package} needs {Dependency}, which no repository holds", package.QualifiedName, name);
				return false;
			}
			if (!Gather(dependency, wanted)) return false;
		}
		return true;
	}

	private async Task<bool> LoadAsync(string url, List<Repository> loaded, HashSet<string> seen) {
		if (!seen.Add(url)) return false;
		Repository? repo;
		try {
			repo = JsonSerializer.Deserialize<Repository>(await SharedClient.GetStringAsync(url), Json);
		}
		catch (Exception e) {
			_log.LogWarning(e, "Repository {Url} could not be loaded", url);
			return false;
		}
		if (repo is null) return false;
		repo.Url = url;
		foreach (var package in repo.Modules) {
			package.Repository = repo.Name;
			package.Url = Resolve(url, package.Url)!;
			package.ChangelogUrl = Resolve(url, package.ChangelogUrl);
			package.SourceUrl = Resolve(url, package.SourceUrl);
		}
		loaded.Add(repo);
		foreach (var sub in repo.Repositories)
			await LoadAsync(Resolve(url, sub)!, loaded, seen);
		return true;
	}

	private static string? Resolve(string baseUrl, string? url) =>
		string.IsNullOrEmpty(url) ? url : new Uri(new Uri(baseUrl), url).AbsoluteUri;

	/// <summary>
	/// Sets each package's update mark; a package whose mark changes is put back in its list so views redraw it.
	/// </summary>
	private void MarkUpdates() {
		Mark(InstalledPackages, p => Newer(p) is not null);
		Mark(StorePackages, p => Installed(p.QualifiedName) is { } i && i.Version < p.Version);
	}

	private static void Mark(ObservableCollection<Package> list, Func<Package, bool> updateAvailable) {
		for (var i = 0; i < list.Count; i++) {
			if (updateAvailable(list[i]) == list[i].UpdateAvailable) continue;
			list[i].UpdateAvailable = !list[i].UpdateAvailable;
			list[i] = list[i];
		}
	}

	private T? Read<T>(string path) where T : class {
		if (!_fs.File.Exists(path)) return null;
		try {
			return JsonSerializer.Deserialize<T>(_fs.File.ReadAllText(path), Json);
		}
		catch (JsonException e) {
			_log.LogWarning(e, "{Path} could not be read", path);
			return null;
		}
	}

	private void Write<T>(string path, T value) {
		_fs.Directory.CreateDirectory(_fs.Path.GetDirectoryName(path)!);
		_fs.File.WriteAllText(path, JsonSerializer.Serialize(value, Json));
	}
}
