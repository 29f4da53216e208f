using System.Windows.Input;
using Holo;
using ReactiveUI;

namespace Ameko.ViewModels.Windows;

/// <summary>
/// The KNP window: the open document's table of terms, to add to, edit in place and delete from.
/// </summary>
public partial class KnpWindowViewModel : ReactiveObject {
	public Workspace Workspace { get; }

	[Reactive] public partial KnpEntry? SelectedEntry { get; set; }

	public KnpWindowViewModel(Workspace workspace) {
		Workspace = workspace;
		AddTermCommand = ReactiveCommand.Create(() => {
			var entry = new KnpEntry();
			Workspace.Knp.Entries.Add(entry);
			SelectedEntry = entry;
		});
		DeleteTermCommand = ReactiveCommand.Create(() => {
			if (SelectedEntry is { } entry) Workspace.Knp.Entries.Remove(entry);
		});
	}

	#region Commands

	public ICommand AddTermCommand { get; }
	public ICommand DeleteTermCommand { get; }

	#endregion
}
