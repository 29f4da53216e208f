using System.Diagnostics.CodeAnalysis;
using System.IO.Abstractions;
using System.Windows.Input;
using Ameko.DataModels;
using Ameko.DataModels.Dialogs;
using Microsoft.Extensions.Logging;
using ReactiveUI;
using ReactiveUI.Primitives;

namespace Ameko.ViewModels.Dialogs;

public partial class KeybindsDialogViewModel : TestableContentDialogViewModel {
	public RangeObservableCollection<EditableKeybind> Keybinds { get; } = [];

	/// <summary>
	/// Constructor solely for the purpose of xaml designer.
	/// </summary>
	[ExcludeFromCodeCoverage]
	public KeybindsDialogViewModel() : this(null!, null!, null!) { }

	public KeybindsDialogViewModel(ILoggerFactory? lf, AmekoSettings? ss, IFileSystem? fs) :
		base(lf, ss, fs) {

		// SelectedKeybind is dereferenced without a check, so this must only run while a keybind
		// is selected.
		DeleteCommand = ReactiveCommand.Create(
			() => { SelectedKeybind!.Key = EditableKeybind.UnboundFormat; });
		// Clearing marks every entry unbound rather than removing it, so the list keeps its rows
		// and Reset can still restore defaults.
		ClearCommand = ReactiveCommand.Create(() => {
			foreach (EditableKeybind entry in Keybinds)
				entry.Key = EditableKeybind.UnboundFormat;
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

	#region Commands

	public ICommand DeleteCommand { get; }
	public ICommand ClearCommand { get; }
	public ICommand ResetCommand { get; }
	public ReactiveCommand<RxVoid, bool> SaveCommand { get; }

	#endregion
}
