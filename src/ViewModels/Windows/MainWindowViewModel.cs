using System.Collections.ObjectModel;
using System.IO.Abstractions;
using System.Windows.Input;
using Ameko.Messages;
using Ameko.ViewModels.Controls;
using Ameko.ViewModels.Dialogs;
using AssCS;
using Holo;
using Holo.Configuration;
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

	public MainWindowViewModel() : this(new FileSystem()) { }

	public MainWindowViewModel(IFileSystem fileSystem) {
		FileSystem = fileSystem;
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

		// One line per command: identifier, default key, context, command.
		Keybinds = new KeybindRegistrar(fileSystem);
		Keybinds.Register("ameko.file.new", "Ctrl+N", KeybindContext.Global, NewCommand);
		Keybinds.Register("ameko.file.open", "Ctrl+O", KeybindContext.Global, OpenSubtitleCommand);
		Keybinds.Register("ameko.file.save", "Ctrl+S", KeybindContext.Global, SaveSubtitleCommand);
		Keybinds.Register("ameko.file.saveAs", "Ctrl+Shift+S", KeybindContext.Global, SaveSubtitleAsCommand);
		Keybinds.Register("ameko.app.quit", "Ctrl+Q", KeybindContext.Global, QuitCommand);
		Keybinds.Register("ameko.scripts.packageManager", null, KeybindContext.Global, PackageManagerCommand);
		Keybinds.Register("ameko.app.keybinds", null, KeybindContext.Global, KeybindsCommand);
		Keybinds.Register("ameko.event.copy", "Ctrl+C", KeybindContext.Grid, ForTab(t => t.CopyEventsCommand));
		Keybinds.Register("ameko.event.pasteOver", "Ctrl+Shift+V", KeybindContext.Grid, ForTab(t => t.PasteOverCommand));
		Keybinds.Register("ameko.event.editStyle", null, KeybindContext.Grid, ForTab(t => t.EditStyleCommand));
		Keybinds.Register("ameko.subtitle.knp", null, KeybindContext.Global, OpenKnpCommand);
		Keybinds.Register("ameko.scripts.playground", null, KeybindContext.Global, PlaygroundCommand);
		Keybinds.Register("ameko.edit.search", "Ctrl+F", KeybindContext.Global, SearchCommand);
		Keybinds.Register("ameko.edit.selectLines", null, KeybindContext.Global, SelectLinesCommand);
		Keybinds.Register("ameko.subtitle.sortLines", null, KeybindContext.Global, SortLinesCommand);
	}

	/// <summary>Opens the subtitle at <paramref name="path"/> in a new tab, or shows its tab.</summary>
	public TabItemViewModel OpenSubtitle(string path) {
		var open = Tabs.FirstOrDefault(t => t.Workspace.SavePath == path);
		if (open is not null) return SelectedTab = open;
		return OpenWorkspace(Workspace.Open(FileSystem, path, ProjectProvider.Current.NextWorkspaceId()));
	}

	/// <summary>Adds a tab for <paramref name="workspace"/> and shows it.</summary>
	public TabItemViewModel OpenWorkspace(Workspace workspace) {
		ProjectProvider.Current.AddWorkspace(workspace);
		workspace.FileModifiedExternally += OnFileModified;
		var tab = new TabItemViewModel(workspace, FileSystem);
		Tabs.Add(tab);
		return SelectedTab = tab;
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

	#endregion
}
