using System.Collections.ObjectModel;
using System.IO.Abstractions;
using AssCS;
using Holo.Media;
using ReactiveUI;

namespace Holo;

/// <summary>
/// An open document: the subtitle, where it is saved, whether it has unsaved edits, and which
/// events are selected.
/// </summary>
public partial class Workspace : ReactiveObject {
	private IFileSystemWatcher? _watcher;
	private string? _knownText;

	public Workspace(Document document, int id, string? savePath = null) {
		Document = document;
		MediaController = new MediaController(document);
		Id = id;
		SavePath = savePath;
		Knp = Knp.Read(document);
		Knp.Changed += Commit;
		SelectedEvent = document.Events.FirstOrDefault();
		if (SelectedEvent is not null) SelectedEventCollection.Add(SelectedEvent);
	}

	public int Id { get; }
	public Document Document { get; }

	/// <summary>The document's table of terms, written into the file on save.</summary>
	public Knp Knp { get; }

	/// <summary>The document's video.</summary>
	public MediaController MediaController { get; }

	/// <summary>Path of the file the document was read from or saved to; null while never saved.</summary>
	[Reactive] public partial string? SavePath { get; set; }

	/// <summary>False once the document has edits that are not written to its file.</summary>
	[Reactive] public partial bool IsSaved { get; set; } = true;

	/// <summary>The active event: the one the editor and the video follow.</summary>
	[Reactive] public partial Event? SelectedEvent { get; set; }

	/// <summary>Every selected event, the active one included.</summary>
	public ObservableCollection<Event> SelectedEventCollection { get; } = [];

	public string DisplayTitle => SavePath is null ? $"Untitled {Id}" : Path.GetFileName(SavePath);

	/// <summary>Raised, on a background thread, when another program changes the saved file.</summary>
	public event Action<Workspace>? FileModifiedExternally;

	/// <summary>Makes <paramref name="active"/> the active event and <paramref name="selection"/> the selection.</summary>
	public void SetSelection(Event? active, IEnumerable<Event> selection) {
		SelectedEvent = active;
		SelectedEventCollection.Clear();
		foreach (var e in selection) SelectedEventCollection.Add(e);
	}

	/// <summary>Marks the document as edited.</summary>
	public void Commit() => IsSaved = false;

	public static Workspace Open(IFileSystem fs, string path, int id) {
		var text = fs.File.ReadAllText(path);
		var workspace = new Workspace(Document.Parse(text), id, path) { _knownText = text };
		workspace.Watch(fs);
		return workspace;
	}

	/// <summary>Writes the document to <paramref name="path"/>, which becomes its file.</summary>
	public void Save(IFileSystem fs, string path) {
		Knp.Write(Document);
		var text = Document.ToAss();
		_knownText = text;
		fs.File.WriteAllText(path, text);
		var moved = path != SavePath;
		SavePath = path;
		IsSaved = true;
		this.RaisePropertyChanged(nameof(DisplayTitle));
		if (moved) Watch(fs);
	}

	/// <summary>
	/// True when the file on disk no longer holds what this program last read or wrote; raises
	/// <see cref="FileModifiedExternally"/> then, and takes the new text as known so one change is
	/// reported once.
	/// </summary>
	private bool CheckForExternalChange(IFileSystem fs) {
		if (SavePath is null || !fs.File.Exists(SavePath)) return false;
		string text;
		try { text = fs.File.ReadAllText(SavePath); }
		catch (IOException) { return false; }
		if (text == _knownText) return false;
		_knownText = text;
		FileModifiedExternally?.Invoke(this);
		return true;
	}

	private void Watch(IFileSystem fs) {
		_watcher?.Dispose();
		var dir = Path.GetDirectoryName(Path.GetFullPath(SavePath!))!;
		try {
			_watcher = fs.FileSystemWatcher.New(dir, Path.GetFileName(SavePath!));
			_watcher.NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.Size | NotifyFilters.FileName;
			// The file is read once the writer is done with it, so a write seen half done (this program's
			// own save included) is not taken for a change.
			void Check() => Task.Delay(250).ContinueWith(_ => CheckForExternalChange(fs));
			_watcher.Changed += (_, _) => Check();
			_watcher.Renamed += (_, _) => Check();
			_watcher.EnableRaisingEvents = true;
		}
		catch (Exception e) when (e is NotImplementedException or ArgumentException or IOException) {
			_watcher = null; // a file system without watchers: changes made outside this program go unnoticed
		}
	}
}
