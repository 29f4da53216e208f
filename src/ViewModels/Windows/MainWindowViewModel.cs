using System.Collections.ObjectModel;
using System.IO.Abstractions;
using System.Windows.Input;
using Ameko.I18N;
using Ameko.Messages;
using Ameko.ViewModels.Controls;
using Ameko.ViewModels.Dialogs;
using AssCS;
using Holo;
using Holo.Configuration;
using Holo.Models;
using Holo.Scripting;
using ReactiveUI;
using ReactiveUI.Primitives;

namespace Ameko.ViewModels.Windows;

/// <summary>
/// The main window's view model: the open documents as tabs, and the menu commands.
/// </summary>
public partial class MainWindowViewModel : ReactiveObject {
	public IFileSystem FileSystem { get; }
	public ProjectProvider ProjectProvider { get; } = new();

	/// <summary>One tab per open document.</summary>
	public ObservableCollection<TabItemViewModel> Tabs { get; } = [];

	[Reactive] public partial TabItemViewModel? SelectedTab { get; set; }

	/// <summary>Raised when the user asks to quit; the window closes on it.</summary>
	public Interaction<RxVoid, RxVoid> QuitInteraction { get; } = new();

	/// <summary>Asks for a subtitle file to open; gives its path, or null.</summary>
	public Interaction<RxVoid, string?> OpenSubtitleDialog { get; } = new();

	/// <summary>Asks where to save a subtitle, from a suggested file name; gives the path, or null.</summary>
	public Interaction<string, string?> SaveSubtitleAsDialog { get; } = new();

	/// <summary>Shows FileModifiedDialog; gives its message, or null when closed without one.</summary>
	public Interaction<FileModifiedDialogViewModel, FileModifiedDialogClosedMessage?> ShowFileModifiedDialog { get; } = new();

	/// <summary>Raised to show the package manager window for the given view model.</summary>
	public Interaction<PkgManWindowViewModel, RxVoid> ShowPackageManager { get; } = new();

	/// <summary>Shows the keybinds dialog for the given view model.</summary>
	public Interaction<KeybindsDialogViewModel, RxVoid> ShowKeybindsDialog { get; } = new();

	/// <summary>The commands that keys run; the window's shortcuts follow it.</summary>
	public KeybindRegistrar Keybinds { get; }
	/// <summary>Raised to show the KNP window, and the playground window, for the given view model.</summary>
	public Interaction<KnpWindowViewModel, RxVoid> ShowKnpWindow { get; } = new();
	public Interaction<PlaygroundWindowViewModel, RxVoid> ShowPlayground { get; } = new();
	/// <summary>Shows the search dialog beside the window; it stays open between searches.</summary>
	public Interaction<SearchDialogViewModel, RxVoid> ShowSearchDialog { get; } = new();
	public Interaction<SelectDialogViewModel, EmptyMessage?> ShowSelectDialog { get; } = new();
	public Interaction<SortDialogViewModel, EmptyMessage?> ShowSortDialog { get; } = new();
	private SearchDialogViewModel? _search;
	/// <summary>Shows the subtitle profiler for the selected document.</summary>
	public Interaction<ProfilerDialogViewModel, RxVoid> ShowProfilerDialog { get; } = new();
	/// <summary>Asks for a project file to open; gives its path, or null.</summary>
	public Interaction<RxVoid, string?> OpenProjectDialog { get; } = new();

	/// <summary>Asks where to save the project; gives the path, or null.</summary>
	public Interaction<RxVoid, string?> SaveProjectDialog { get; } = new();

	/// <summary>Shows SelectFolderDialog; gives its message, or null when closed without one.</summary>
	public Interaction<SelectFolderDialogViewModel, SelectFolderMessage?> ShowSelectFolderDialog { get; } = new();

	/// <summary>Asks for a name, under a title and from a first text; gives the name, or null.</summary>
	public Interaction<(string Title, string Text), string?> ShowInputDialog { get; } = new();

	/// <summary>The program's configuration, kept in the config folder.</summary>
	public GlobalConfiguration Configuration { get; }
	private CpsRules _cpsRules = null!;
	public Interaction<ProjectConfigDialogViewModel, RxVoid> ShowProjectConfigDialog { get; } = new();
	public Interaction<ConfigDialogViewModel, RxVoid> ShowConfigDialog { get; } = new();

	/// <summary>The project explorer's git tab.</summary>
	public GitToolboxViewModel GitToolboxViewModel { get; }

	public MainWindowViewModel() : this(new FileSystem()) { }

	public MainWindowViewModel(IFileSystem fileSystem) {
		FileSystem = fileSystem;
		Configuration = GlobalConfiguration.Load(fileSystem);
		// The project's CPS rules where it sets them, else the configuration's; every tab's grid follows them.
		this.WhenAnyValue(x => x.ProjectProvider.Current.CpsWarnThreshold, x => x.ProjectProvider.Current.CpsIncludesWhitespace,
				x => x.ProjectProvider.Current.CpsIncludesPunctuation, x => x.Configuration.CpsWarnThreshold,
				x => x.Configuration.CpsIncludesWhitespace, x => x.Configuration.CpsIncludesPunctuation,
				(t, w, p, ct, cw, cp) => new CpsRules(t ?? ct, w ?? cw, p ?? cp))
			.Subscribe(rules => { _cpsRules = rules; foreach (var tab in Tabs) tab.CpsRules = rules; });
		this.WhenAnyValue(x => x.SelectedTab)
			.Subscribe(tab => ProjectProvider.Current.WorkingSpace = tab?.Workspace);

		QuitCommand = ReactiveCommand.CreateFromTask(() => QuitInteraction.Handle(RxVoid.Default));
		NewCommand = ReactiveCommand.Create(() => {
			OpenWorkspace(new Workspace(Document.CreateDefault(), ProjectProvider.Current.NextWorkspaceId()));
		});
		OpenSubtitleCommand = ReactiveCommand.CreateFromTask(async () => {
			if (await OpenSubtitleDialog.Handle(RxVoid.Default) is { } path) OpenSubtitle(path);
		});
		SaveSubtitleCommand = ReactiveCommand.CreateFromTask(async () => {
			if (SelectedTab?.Workspace is { } ws) await Save(ws, ws.SavePath);
		});
		SaveSubtitleAsCommand = ReactiveCommand.CreateFromTask(async () => {
			if (SelectedTab?.Workspace is { } ws) await Save(ws, null);
		});
		GitToolboxViewModel = new GitToolboxViewModel(ProjectProvider);
		OpenProjectCommand = ReactiveCommand.CreateFromTask(async () => {
			if (await OpenProjectDialog.Handle(RxVoid.Default) is { } path) SetProject(Project.Load(FileSystem, path));
		});
		SaveProjectCommand = ReactiveCommand.CreateFromTask(async () => {
			if ((ProjectProvider.Current.SavePath ?? await SaveProjectDialog.Handle(RxVoid.Default)) is { } path)
				ProjectProvider.Current.Save(FileSystem, path);
		});
		CloseProjectCommand = ReactiveCommand.Create(() => SetProject(new Project()));
		OpenDocumentCommand = ReactiveCommand.Create<int>(TryLoadReferenced);
		AttachReferenceDocumentCommand = ReactiveCommand.Create<Uri>(uri => SelectedTab?.AttachReference(uri.LocalPath));
		DetachReferenceCommand = ReactiveCommand.Create(() => { if (SelectedTab is { } tab) tab.Reference = null; });
		RenameDocumentCommand = ReactiveCommand.CreateFromTask<int>(async id => {
			if (ProjectProvider.Current.FindItem(id) is not { } item) return;
			var name = await ShowInputDialog.Handle((Resources.ProjectExplorer_ContextMenu_ChangeDisplayName,
				item is DocumentItem d ? d.DisplayTitle : item.DisplayName));
			if (!string.IsNullOrWhiteSpace(name)) item.DisplayName = name.Trim();
		});
		MoveProjectItemCommand = ReactiveCommand.CreateFromTask<int>(async id => {
			var vm = new SelectFolderDialogViewModel(null, null, FileSystem, ProjectProvider.Current, id);
			if (await ShowSelectFolderDialog.Handle(vm) is { } message) ProjectProvider.Current.MoveItem(id, message.Id);
		});
		RemoveDocumentCommand = ReactiveCommand.Create<int>(id => ProjectProvider.Current.RemoveItem(id));
		CreateDirectoryCommand = ReactiveCommand.CreateFromTask<int>(async id => {
			var name = await ShowInputDialog.Handle((Resources.ProjectExplorer_ContextMenu_CreateFolder_Folder, Resources.ProjectExplorer_CreateFolder_DefaultName));
			if (!string.IsNullOrWhiteSpace(name)) ProjectProvider.Current.AddDirectory(id, name.Trim());
		});
		PackageManagerCommand = ReactiveCommand.CreateFromTask(async () => {
			var vm = new PkgManWindowViewModel(new PackageManager(FileSystem));
			await ShowPackageManager.Handle(vm);
			await vm.RefreshCommand.Execute().ToTask();
		});
		KeybindsCommand = ReactiveCommand.CreateFromTask(async () => {
			await ShowKeybindsDialog.Handle(new KeybindsDialogViewModel(null, null, FileSystem, Keybinds));
		});

		OpenKnpCommand = ReactiveCommand.CreateFromTask(async () => {
			if (SelectedTab?.Workspace is { } ws) await ShowKnpWindow.Handle(new KnpWindowViewModel(ws));
		});
		PlaygroundCommand = ReactiveCommand.CreateFromTask(async () => { await ShowPlayground.Handle(new PlaygroundWindowViewModel()); });

		SearchCommand = ReactiveCommand.CreateFromTask(() =>
			ShowSearchDialog.Handle(_search ??= new SearchDialogViewModel(null, null, FileSystem, ProjectProvider)));
		SelectLinesCommand = ReactiveCommand.CreateFromTask(() =>
			ShowSelectDialog.Handle(new SelectDialogViewModel(null, null, FileSystem, ProjectProvider)));
		SortLinesCommand = ReactiveCommand.CreateFromTask(() =>
			ShowSortDialog.Handle(new SortDialogViewModel(null, null, FileSystem, ProjectProvider)));
		JumpToCommand = ReactiveCommand.CreateFromTask(JumpTo);
		ShiftTimesCommand = ReactiveCommand.CreateFromTask(ShiftTimes);

		ProjectConfigCommand = ReactiveCommand.CreateFromTask(() =>
			ShowProjectConfigDialog.Handle(new ProjectConfigDialogViewModel(null, null, FileSystem, ProjectProvider.Current, Configuration)));
		ConfigurationCommand = ReactiveCommand.CreateFromTask(async () => {
			await ShowConfigDialog.Handle(new ConfigDialogViewModel(null, null, FileSystem, Configuration));
			Configuration.Save(FileSystem);
		});

		ProfileSubtitlesCommand = ReactiveCommand.CreateFromTask(async () => {
			if (SelectedTab?.Workspace is { } ws) await ShowProfilerDialog.Handle(new ProfilerDialogViewModel(null, null, FileSystem, ws));
		});

		// One line per command: identifier, default key, context, command.
		Keybinds = new KeybindRegistrar(fileSystem);
		Keybinds.Register("ameko.file.new", "Ctrl+N", KeybindContext.Global, NewCommand);
		Keybinds.Register("ameko.file.open", "Ctrl+O", KeybindContext.Global, OpenSubtitleCommand);
		Keybinds.Register("ameko.file.save", "Ctrl+S", KeybindContext.Global, SaveSubtitleCommand);
		Keybinds.Register("ameko.file.saveAs", "Ctrl+Shift+S", KeybindContext.Global, SaveSubtitleAsCommand);
		Keybinds.Register("ameko.project.open", null, KeybindContext.Global, OpenProjectCommand);
		Keybinds.Register("ameko.project.save", null, KeybindContext.Global, SaveProjectCommand);
		Keybinds.Register("ameko.project.close", null, KeybindContext.Global, CloseProjectCommand);
		Keybinds.Register("ameko.app.quit", "Ctrl+Q", KeybindContext.Global, QuitCommand);
		Keybinds.Register("ameko.scripts.packageManager", null, KeybindContext.Global, PackageManagerCommand);
		Keybinds.Register("ameko.app.keybinds", null, KeybindContext.Global, KeybindsCommand);
		Keybinds.Register("ameko.event.copy", "Ctrl+C", KeybindContext.Grid, ForTab(t => t.CopyEventsCommand));
		Keybinds.Register("ameko.event.pasteOver", "Ctrl+Shift+V", KeybindContext.Grid, ForTab(t => t.PasteOverCommand));
		Keybinds.Register("ameko.event.editStyle", null, KeybindContext.Grid, ForTab(t => t.EditStyleCommand));
		Keybinds.Register("ameko.video.open", null, KeybindContext.Global, ForTab(t => t.OpenVideoCommand));
		Keybinds.Register("ameko.video.changeTracks", null, KeybindContext.Global, ForTab(t => t.ChangeTracksCommand));
		Keybinds.Register("ameko.video.close", null, KeybindContext.Global, ForTab(t => t.CloseVideoCommand));
		Keybinds.Register("ameko.subtitle.knp", null, KeybindContext.Global, OpenKnpCommand);
		Keybinds.Register("ameko.scripts.playground", null, KeybindContext.Global, PlaygroundCommand);
		Keybinds.Register("ameko.edit.search", "Ctrl+F", KeybindContext.Global, SearchCommand);
		Keybinds.Register("ameko.edit.selectLines", null, KeybindContext.Global, SelectLinesCommand);
		Keybinds.Register("ameko.subtitle.sortLines", null, KeybindContext.Global, SortLinesCommand);
		Keybinds.Register("ameko.timing.jumpTo", "Ctrl+G", KeybindContext.Global, JumpToCommand);
		Keybinds.Register("ameko.timing.shiftTimes", "Ctrl+I", KeybindContext.Global, ShiftTimesCommand);
		Keybinds.Register("ameko.subtitle.projectConfig", null, KeybindContext.Global, ProjectConfigCommand);
		Keybinds.Register("ameko.app.configuration", null, KeybindContext.Global, ConfigurationCommand);
		Keybinds.Register("ameko.subtitle.profile", null, KeybindContext.Global, ProfileSubtitlesCommand);
	}

	/// <summary>Opens the subtitle at <paramref name="path"/> in a new tab, or shows its tab.</summary>
	public TabItemViewModel OpenSubtitle(string path) {
		var open = Tabs.FirstOrDefault(t => t.Workspace.SavePath == path);
		if (open is not null) return SelectedTab = open;
		var id = ProjectProvider.Current.FindDocument(path)?.Id ?? ProjectProvider.Current.NextWorkspaceId();
		return OpenWorkspace(Workspace.Open(FileSystem, path, id));
	}

	/// <summary>Opens the project's document <paramref name="id"/> in a tab, or shows its tab.</summary>
	public void TryLoadReferenced(int id) {
		if (Tabs.FirstOrDefault(t => t.Workspace.Id == id) is { } tab) SelectedTab = tab;
		else if (ProjectProvider.Current.FindItem(id) is DocumentItem { Uri: { } uri }) OpenWorkspace(Workspace.Open(FileSystem, uri.LocalPath, id));
	}

	/// <summary>Closes every tab and makes <paramref name="project"/> the current project.</summary>
	private void SetProject(Project project) {
		foreach (var tab in Tabs) tab.Workspace.FileModifiedExternally -= OnFileModified;
		Tabs.Clear();
		ProjectProvider.Current = project;
	}

	/// <summary>Adds a tab for <paramref name="workspace"/> and shows it.</summary>
	public TabItemViewModel OpenWorkspace(Workspace workspace) {
		ProjectProvider.Current.AddWorkspace(workspace);
		workspace.FileModifiedExternally += OnFileModified;
		var tab = new TabItemViewModel(workspace, FileSystem) { Configuration = Configuration, CpsRules = _cpsRules };
		Tabs.Add(tab);
		return SelectedTab = tab;
	}

	/// <summary>Saves the open documents that have a file and unsaved edits (autosave).</summary>
	public void Autosave() {
		foreach (var ws in Tabs.Select(t => t.Workspace).Where(w => w is { IsSaved: false, SavePath: not null }))
			ws.Save(FileSystem, ws.SavePath!);
	}

	/// <summary>A command that runs the selected tab's command.</summary>
	private ICommand ForTab(Func<TabItemViewModel, ICommand> command) =>
		ReactiveCommand.Create(() => { if (SelectedTab is { } tab) command(tab).Execute(null); });

	private async Task Save(Workspace workspace, string? path) {
		path ??= await SaveSubtitleAsDialog.Handle(workspace.SavePath is null ? workspace.DisplayTitle + ".ass" : Path.GetFileName(workspace.SavePath));
		if (path is not null) workspace.Save(FileSystem, path);
	}

	private async void OnFileModified(Workspace workspace) {
		var vm = new FileModifiedDialogViewModel(null, null, FileSystem, workspace.SavePath!);
		var message = await ShowFileModifiedDialog.Handle(vm);
		if (message?.Result == FileModifiedDialogClosedResult.SaveAs) await Save(workspace, null);
	}

	#region Commands

	public ICommand QuitCommand { get; }
	public ICommand NewCommand { get; }
	public ICommand OpenSubtitleCommand { get; }
	public ICommand SaveSubtitleCommand { get; }
	public ICommand SaveSubtitleAsCommand { get; }
	public ICommand PackageManagerCommand { get; }
	public ICommand KeybindsCommand { get; }
	public ICommand OpenKnpCommand { get; }
	public ICommand PlaygroundCommand { get; }
	public ICommand SearchCommand { get; }
	public ICommand SelectLinesCommand { get; }
	public ICommand SortLinesCommand { get; }
	public ICommand JumpToCommand { get; }
	public ICommand ShiftTimesCommand { get; }
	public ICommand ProfileSubtitlesCommand { get; }
	public ICommand OpenProjectCommand { get; }
	public ICommand SaveProjectCommand { get; }
	public ICommand CloseProjectCommand { get; }
	public ICommand OpenDocumentCommand { get; }
	public ICommand AttachReferenceDocumentCommand { get; }
	public ICommand DetachReferenceCommand { get; }
	public ICommand RenameDocumentCommand { get; }
	public ICommand RenameDirectoryCommand => RenameDocumentCommand;
	public ICommand MoveProjectItemCommand { get; }
	public ICommand RemoveDocumentCommand { get; }
	public ICommand RemoveDirectoryCommand => RemoveDocumentCommand;
	public ICommand CreateDirectoryCommand { get; }
	public ICommand ProjectConfigCommand { get; }
	public ICommand ConfigurationCommand { get; }

	#endregion
}
