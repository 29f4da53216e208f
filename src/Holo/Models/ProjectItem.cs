using System.Collections.ObjectModel;
using ReactiveUI;
using ReactiveUI.Primitives;

namespace Holo.Models;

/// <summary>
/// An entry of the project tree: a document or a folder.
/// </summary>
public abstract partial class ProjectItem : ReactiveObject {
	protected ProjectItem(int id) => Id = id;

	public int Id { get; }

	/// <summary>The name the user gave; empty for a document shown under its file name.</summary>
	[Reactive] public partial string DisplayName { get; set; } = "";

	public ObservableCollection<ProjectItem> Children { get; } = [];
}

/// <summary>
/// A folder of the project tree; it exists only in the project, not on disk.
/// </summary>
public class DirectoryItem : ProjectItem {
	public DirectoryItem(int id, string name) : base(id) => DisplayName = name;

	public IEnumerable<ProjectItem> Descendants => Children.SelectMany(c => c is DirectoryItem d ? d.Descendants.Prepend(c) : [c]);
}

/// <summary>
/// A document of the project: its file, and its workspace while it is open.
/// </summary>
public partial class DocumentItem : ProjectItem {
	public DocumentItem(int id, string? path) : base(id) {
		if (path is not null) Uri = new Uri(Path.GetFullPath(path));
		this.WhenAnyValue(x => x.DisplayName, x => x.Uri).Subscribe(_ => {
			this.RaisePropertyChanged(nameof(DisplayTitle));
			this.RaisePropertyChanged(nameof(IsSavedToFileSystem));
		});
	}

	/// <summary>The document's file; null while it was never saved.</summary>
	[Reactive] public partial Uri? Uri { get; set; }

	/// <summary>The open document, or null while it is not open.</summary>
	public Workspace? Workspace { get; private set; }

	public bool IsSavedToFileSystem => Uri is not null;

	public string DisplayTitle => DisplayName is { Length: > 0 } name ? name
		: Uri is not null ? Path.GetFileName(Uri.LocalPath) : Workspace?.DisplayTitle ?? "";

	/// <summary>Joins the item to its open workspace: the item follows where it is saved.</summary>
	public void Attach(Workspace workspace) {
		Workspace = workspace;
		workspace.WhenAnyValue(w => w.SavePath).Subscribe(p => { if (p is not null) Uri = new Uri(Path.GetFullPath(p)); });
		this.RaisePropertyChanged(nameof(DisplayTitle));
	}
}
