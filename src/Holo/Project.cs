using System.Collections.ObjectModel;
using ReactiveUI;

namespace Holo;

/// <summary>
/// The documents open together, and the one being worked on.
/// </summary>
public partial class Project : ReactiveObject {
	private int _nextId = 1;

	public ObservableCollection<Workspace> LoadedWorkspaces { get; } = [];

	/// <summary>The workspace being worked on.</summary>
	[Reactive] public partial Workspace? WorkingSpace { get; set; }

	/// <summary>An id for a new workspace, unique in this project.</summary>
	public int NextWorkspaceId() => _nextId++;

	/// <summary>Adds <paramref name="workspace"/> and makes it the working space.</summary>
	public Workspace AddWorkspace(Workspace workspace) {
		_nextId = Math.Max(_nextId, workspace.Id + 1);
		LoadedWorkspaces.Add(workspace);
		WorkingSpace = workspace;
		return workspace;
	}
}

/// <summary>
/// Holds the current project.
/// </summary>
public partial class ProjectProvider : ReactiveObject {
	[Reactive] public partial Project Current { get; set; } = new();
}
