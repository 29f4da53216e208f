using Holo.Configuration;
using ReactiveUI;

namespace Ameko.ViewModels.Dialogs;

/// <summary>
/// One row of the keybinds dialog: a registered keybind whose key, context and state the user
/// edits; <see cref="Apply"/> hands the edits to the keybind.
/// </summary>
public partial class EditableKeybind : ReactiveObject {
	/// <summary>The key of a keybind that has none.</summary>
	public const string UnboundFormat = Keybind.Unbound;

	private readonly Keybind _keybind;

	public EditableKeybind(Keybind keybind) {
		_keybind = keybind;
		OverrideKey = keybind.OverrideKey;
		Context = keybind.Context;
		IsEnabled = keybind.IsEnabled;
	}

	public string QualifiedName => _keybind.QualifiedName;
	public bool IsBuiltin => _keybind.IsBuiltin;
	public string? DefaultKey => _keybind.DefaultKey;
	public KeybindContext DefaultContext => _keybind.DefaultContext;
	public static KeybindContext[] AvailableContexts { get; } = Enum.GetValues<KeybindContext>();

	[Reactive] public partial bool IsEnabled { get; set; }
	[Reactive] public partial KeybindContext Context { get; set; }

	/// <summary>The key the user gave, or null for the default.</summary>
	public string? OverrideKey {
		get;
		set {
			this.RaiseAndSetIfChanged(ref field, string.IsNullOrEmpty(value) ? null : value);
			this.RaisePropertyChanged(nameof(IsOverridden));
		}
	}

	public bool IsOverridden => OverrideKey is not null;

	/// <summary>The key in force; setting the default key clears the override.</summary>
	public string? Key {
		get => OverrideKey ?? DefaultKey;
		set => OverrideKey = value == DefaultKey ? null : value;
	}

	/// <summary>Hands the edits to the registered keybind.</summary>
	public void Apply() {
		_keybind.OverrideKey = OverrideKey;
		_keybind.OverrideContext = Context == DefaultContext ? null : Context;
		_keybind.IsEnabled = IsEnabled;
	}
}
