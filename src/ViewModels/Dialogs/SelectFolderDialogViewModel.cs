using System.IO.Abstractions;
using Ameko.DataModels;
using Ameko.DataModels.Dialogs;
using Ameko.Messages;
using Holo;
using Holo.Models;
using Microsoft.Extensions.Logging;
using ReactiveUI;
using ReactiveUI.Primitives;

namespace Ameko.ViewModels.Dialogs;

/// <summary>
/// Asks into which folder of the project an item moves: the root or a folder, never the item itself
/// or a folder inside it.
/// </summary>
public partial class SelectFolderDialogViewModel : TestableContentDialogViewModel {
	/// <summary>A folder to choose: its id (-1 for the root) and its path in the tree.</summary>
	public record Folder(int Id, string Name);

	public List<Folder> Folders { get; } = [new(-1, "/")];

	[Reactive] public partial Folder? SelectedFolder { get; set; }

	public SelectFolderDialogViewModel(ILoggerFactory? lf, AmekoSettings? ss, IFileSystem? fs, Project project, int movingId) :
		base(lf, ss, fs) {
		void Add(IEnumerable<ProjectItem> items, string prefix) {
			foreach (var d in items.OfType<DirectoryItem>().Where(d => d.Id != movingId)) {
				Folders.Add(new(d.Id, prefix + d.DisplayName));
				Add(d.Children, prefix + d.DisplayName + "/");
			}
		}
		Add(project.LoadedItems, "/");
		SelectFolderCommand = ReactiveCommand.Create(() => new SelectFolderMessage(SelectedFolder!.Id),
			this.WhenAnyValue(x => x.SelectedFolder).Select(f => f is not null));
	}

	#region Commands

	public ReactiveCommand<RxVoid, SelectFolderMessage> SelectFolderCommand { get; }

	#endregion
}
