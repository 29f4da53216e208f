using System.IO.Abstractions;
using System.Text.Json;
using System.Windows.Input;

namespace Holo.Configuration;

/// <summary>Where a keybind works: anywhere in the main window, or only in a document's events grid.</summary>
public enum KeybindContext { Global, Grid }

/// <summary>
/// A command that a key runs: its identifier, default key and context, and the user's choices.
/// </summary>
public class Keybind(string qualifiedName, string? defaultKey, KeybindContext defaultContext, ICommand command, bool isBuiltin) {
	/// <summary>The key of a keybind the user left without one.</summary>
	public const string Unbound = "Unbound";

	public string QualifiedName { get; } = qualifiedName;
	public string? DefaultKey { get; } = defaultKey;
	public KeybindContext DefaultContext { get; } = defaultContext;
	public ICommand Command { get; } = command;
	public bool IsBuiltin { get; } = isBuiltin;

	/// <summary>The user's key, or null for the default.</summary>
	public string? OverrideKey { get; set; }

	/// <summary>The user's context, or null for the default.</summary>
	public KeybindContext? OverrideContext { get; set; }

	public bool IsEnabled { get; set; } = true;

	public string? Key => OverrideKey ?? DefaultKey;
	public KeybindContext Context => OverrideContext ?? DefaultContext;

	/// <summary>Whether a key runs this command in <paramref name="context"/>.</summary>
	public bool IsActiveIn(KeybindContext context) =>
		IsEnabled && Context == context && !string.IsNullOrEmpty(Key) && Key != Unbound;
}

/// <summary>
/// The registry of keybinds: commands register with a default key and context, and the user's
/// overrides are kept as JSON in the config folder (keybinds.json), also for commands not registered now.
/// </summary>
public class KeybindRegistrar {
	private readonly IFileSystem _fs;
	private readonly Dictionary<string, Override> _overrides;
	private readonly List<Keybind> _keybinds = [];

	/// <summary>What the file keeps of one keybind.</summary>
	public record Override(string? Key, KeybindContext? Context, bool IsEnabled);

	public static string FilePath => Path.Combine(GlobalConfiguration.Folder, "keybinds.json");

	/// <summary>Raised after <see cref="Save"/>, so the windows rebuild their shortcuts.</summary>
	public event Action? Changed;

	public IReadOnlyList<Keybind> Keybinds => _keybinds;

	public KeybindRegistrar(IFileSystem fs) {
		_fs = fs;
		_overrides = fs.File.Exists(FilePath)
			? JsonSerializer.Deserialize<Dictionary<string, Override>>(fs.File.ReadAllText(FilePath)) ?? []
			: [];
	}

	/// <summary>Registers <paramref name="command"/> under <paramref name="qualifiedName"/>, with the user's saved choices.</summary>
	public Keybind Register(string qualifiedName, string? defaultKey, KeybindContext context, ICommand command, bool isBuiltin = true) {
		var keybind = new Keybind(qualifiedName, defaultKey, context, command, isBuiltin);
		if (_overrides.TryGetValue(qualifiedName, out var o))
			(keybind.OverrideKey, keybind.OverrideContext, keybind.IsEnabled) = (o.Key, o.Context, o.IsEnabled);
		_keybinds.Add(keybind);
		return keybind;
	}

	/// <summary>Writes the user's choices and tells the windows.</summary>
	public void Save() {
		foreach (var k in _keybinds) {
			if (k is { OverrideKey: null, OverrideContext: null, IsEnabled: true }) _overrides.Remove(k.QualifiedName);
			else _overrides[k.QualifiedName] = new Override(k.OverrideKey, k.OverrideContext, k.IsEnabled);
		}
		_fs.Directory.CreateDirectory(Path.GetDirectoryName(FilePath)!);
		_fs.File.WriteAllText(FilePath, JsonSerializer.Serialize(_overrides));
		Changed?.Invoke();
	}
}
