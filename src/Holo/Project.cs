using System.Collections.ObjectModel;
using System.IO.Abstractions;
using System.Text.Json;
using Holo.Models;
using ReactiveUI;

namespace Holo;

/// <summary>
/// The documents open together, and the one being worked on; the tree of documents and folders
/// kept in the project file.
/// </summary>
public partial class Project : ReactiveObject {
	private int _nextId = 1;

	public ObservableCollection<Workspace> LoadedWorkspaces { get; } = [];

	/// <summary>The top level of the project tree.</summary>
	public ObservableCollection<ProjectItem> LoadedItems { get; } = [];

	/// <summary>Path of the project file; null while the project was never saved.</summary>
	[Reactive] public partial string? SavePath { get; set; }

	/// <summary>The project's own settings; null where the configuration's apply.</summary>
	[Reactive] public partial int? CpsWarnThreshold { get; set; }
	[Reactive] public partial bool? CpsIncludesWhitespace { get; set; }
	[Reactive] public partial bool? CpsIncludesPunctuation { get; set; }
	[Reactive] public partial bool? UseSoftLinebreaks { get; set; }
	[Reactive] public partial int? DefaultLayer { get; set; }
	[Reactive] public partial string? SpellcheckCulture { get; set; }

	/// <summary>Words the spellchecker takes as right in this project.</summary>
	public ObservableCollection<string> CustomWords { get; } = [];

	/// <summary>The workspace being worked on.</summary>
	[Reactive] public partial Workspace? WorkingSpace { get; set; }

	/// <summary>An id for a new workspace, unique in this project.</summary>
	public int NextWorkspaceId() => _nextId++;

	/// <summary>
	/// Adds <paramref name="workspace"/> and makes it the working space; it joins the tree at the
	/// root unless an item of its id is there.
	/// </summary>
	public Workspace AddWorkspace(Workspace workspace) {
		_nextId = Math.Max(_nextId, workspace.Id + 1);
		LoadedWorkspaces.Add(workspace);
		if (FindItem(workspace.Id) is not DocumentItem item) LoadedItems.Add(item = new DocumentItem(workspace.Id, null));
		item.Attach(workspace);
		WorkingSpace = workspace;
		return workspace;
	}

	/// <summary>Every item of the tree, folders and their contents included.</summary>
	public IEnumerable<ProjectItem> AllItems => LoadedItems.SelectMany(i => i is DirectoryItem d ? d.Descendants.Prepend(i) : [i]);

	public ProjectItem? FindItem(int id) => AllItems.FirstOrDefault(i => i.Id == id);

	/// <summary>The document item whose file is <paramref name="path"/>.</summary>
	public DocumentItem? FindDocument(string path) =>
		AllItems.OfType<DocumentItem>().FirstOrDefault(d => d.Uri?.LocalPath == Path.GetFullPath(path));

	/// <summary>The collection that holds <paramref name="item"/>: the root, or its folder's children.</summary>
	private ObservableCollection<ProjectItem> Owner(ProjectItem item) =>
		LoadedItems.Contains(item) ? LoadedItems : AllItems.OfType<DirectoryItem>().First(d => d.Children.Contains(item)).Children;

	/// <summary>Children of the folder <paramref name="folderId"/>, or the root for any id that is no folder (-1).</summary>
	private ObservableCollection<ProjectItem> Container(int folderId) =>
		FindItem(folderId) is DirectoryItem d ? d.Children : LoadedItems;

	/// <summary>Adds a folder named <paramref name="name"/> inside folder <paramref name="parentId"/>, or at the root (-1).</summary>
	public DirectoryItem AddDirectory(int parentId, string name) {
		var folder = new DirectoryItem(NextWorkspaceId(), name);
		Container(parentId).Add(folder);
		return folder;
	}

	/// <summary>
	/// Moves item <paramref name="id"/> into folder <paramref name="folderId"/>, or to the root (-1);
	/// false when there is no such item or a folder would go inside itself.
	/// </summary>
	public bool MoveItem(int id, int folderId) {
		if (FindItem(id) is not { } item) return false;
		if (item is DirectoryItem d && (folderId == id || d.Descendants.Any(c => c.Id == folderId))) return false;
		Owner(item).Remove(item);
		Container(folderId).Add(item);
		return true;
	}

	/// <summary>
	/// Takes item <paramref name="id"/> out of the project. A folder's contents stay in the
	/// project: they move up to where the folder was.
	/// </summary>
	public void RemoveItem(int id) {
		if (FindItem(id) is not { } item) return;
		var owner = Owner(item);
		owner.Remove(item);
		if (item is DirectoryItem folder)
			foreach (var child in folder.Children.ToList()) owner.Add(child);
	}

	/// <summary>Writes the tree to <paramref name="path"/> as JSON, documents by path relative to it.</summary>
	public void Save(IFileSystem fs, string path) {
		var dir = fs.Path.GetDirectoryName(fs.Path.GetFullPath(path))!;
		ProjectFileItem ToFile(ProjectItem i) => i is DocumentItem doc
			? new() { Path = Path.GetRelativePath(dir, doc.Uri!.LocalPath), Name = doc.DisplayName }
			: new() { Name = i.DisplayName, Children = ToFiles(i.Children) };
		List<ProjectFileItem> ToFiles(IEnumerable<ProjectItem> items) =>
			items.Where(i => i is not DocumentItem { Uri: null }).Select(ToFile).ToList();
		fs.File.WriteAllText(path, JsonSerializer.Serialize(new ProjectFile {
			Items = ToFiles(LoadedItems), CpsWarnThreshold = CpsWarnThreshold, CpsIncludesWhitespace = CpsIncludesWhitespace,
			CpsIncludesPunctuation = CpsIncludesPunctuation, UseSoftLinebreaks = UseSoftLinebreaks, DefaultLayer = DefaultLayer,
			SpellcheckCulture = SpellcheckCulture, CustomWords = [.. CustomWords],
		}, JsonOptions));
		SavePath = path;
	}

	/// <summary>Reads the project file at <paramref name="path"/>; its documents are not opened.</summary>
	public static Project Load(IFileSystem fs, string path) {
		var dir = fs.Path.GetDirectoryName(fs.Path.GetFullPath(path))!;
		var file = JsonSerializer.Deserialize<ProjectFile>(fs.File.ReadAllText(path), JsonOptions) ?? new();
		var project = new Project {
			SavePath = path, CpsWarnThreshold = file.CpsWarnThreshold, CpsIncludesWhitespace = file.CpsIncludesWhitespace,
			CpsIncludesPunctuation = file.CpsIncludesPunctuation, UseSoftLinebreaks = file.UseSoftLinebreaks,
			DefaultLayer = file.DefaultLayer, SpellcheckCulture = file.SpellcheckCulture,
		};
		foreach (var word in file.CustomWords) project.CustomWords.Add(word);
		void Add(IEnumerable<ProjectFileItem> items, ICollection<ProjectItem> into) {
			foreach (var i in items) {
				if (i.Path is not null) {
					into.Add(new DocumentItem(project.NextWorkspaceId(), Path.GetFullPath(Path.Combine(dir, i.Path))) { DisplayName = i.Name ?? "" });
					continue;
				}
				var folder = new DirectoryItem(project.NextWorkspaceId(), i.Name ?? "");
				into.Add(folder);
				Add(i.Children ?? [], folder.Children);
			}
		}
		Add(file.Items, project.LoadedItems);
		return project;
	}

	private static readonly JsonSerializerOptions JsonOptions = new() { WriteIndented = true, DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull };
}

/// <summary>
/// The project file as written to disk: plain data.
/// </summary>
public class ProjectFile {
	public List<ProjectFileItem> Items { get; set; } = [];
	public int? CpsWarnThreshold { get; set; }
	public bool? CpsIncludesWhitespace { get; set; }
	public bool? CpsIncludesPunctuation { get; set; }
	public bool? UseSoftLinebreaks { get; set; }
	public int? DefaultLayer { get; set; }
	public string? SpellcheckCulture { get; set; }
	public List<string> CustomWords { get; set; } = [];
}

/// <summary>
/// A document (with a path, relative to the project file) or a folder (with children) in the project file.
/// </summary>
public class ProjectFileItem {
	public string? Path { get; set; }
	public string? Name { get; set; }
	public List<ProjectFileItem>? Children { get; set; }
}

/// <summary>
/// Holds the current project.
/// </summary>
public partial class ProjectProvider : ReactiveObject {
	[Reactive] public partial Project Current { get; set; } = new();
}
