using System.Diagnostics.CodeAnalysis;
using System.IO.Abstractions;
using System.Windows.Input;
using Ameko.DataModels;
using Ameko.DataModels.Dialogs;
using Holo.Configuration;
using Microsoft.Extensions.Logging;
using ReactiveUI;
using ReactiveUI.Primitives;

namespace Ameko.ViewModels.Dialogs;

/// <summary>
/// The keybinds dialog: the registered keybinds, edited in place; Save hands them to the registry.
/// </summary>
public partial class KeybindsDialogViewModel : TestableContentDialogViewModel {
	public RangeObservableCollection<EditableKeybind> Keybinds { get; } = [];
	public KeybindRegistrar Registrar { get; }

	/// <summary>
	/// Constructor solely for the purpose of xaml designer.
	/// </summary>
	[ExcludeFromCodeCoverage]
	public KeybindsDialogViewModel() : this(null!, null!, null!) { }

	public KeybindsDialogViewModel(ILoggerFactory? lf, AmekoSettings? ss, IFileSystem? fs, KeybindRegistrar? registrar = null) :
		base(lf, ss, fs) {
		Registrar = registrar ?? new KeybindRegistrar(FileSystem);
		Keybinds.AddRange(Registrar.Keybinds.Select(k => new EditableKeybind(k)));

		// The row's keybind (the button's parameter) becomes unbound.
		DeleteCommand = ReactiveCommand.Create<EditableKeybind?>(
			k => { if (k is { } entry) entry.Key = EditableKeybind.UnboundFormat; });
		// Clearing the override puts the row's keybind back on its default key.
		ClearCommand = ReactiveCommand.Create<EditableKeybind?>(k => {
			if (k is { } entry)
				entry.Key = entry.DefaultKey;
		});
		ResetCommand = ReactiveCommand.Create(() => {
			foreach (EditableKeybind entry in Keybinds)
				entry.Key = entry.DefaultKey;
		});
		// Save runs before true is returned, so an exception from Save propagates through the
		// command and no true result is emitted.
		SaveCommand = ReactiveCommand.Create(() => {
				Save();
				return true;
			}
		);
	}

	/// <summary>Hands the edits to the registry, which saves them and updates the windows' shortcuts.</summary>
	public void Save() {
		foreach (var entry in Keybinds) entry.Apply();
		Registrar.Save();
	}

	#region Commands

	public ICommand DeleteCommand { get; }
	public ICommand ClearCommand { get; }
	public ICommand ResetCommand { get; }
	public ReactiveCommand<RxVoid, bool> SaveCommand { get; }

	#endregion
}
