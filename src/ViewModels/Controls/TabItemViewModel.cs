using System.IO.Abstractions;
using System.Windows.Input;
using Ameko.Messages;
using Ameko.ViewModels.Dialogs;
using AssCS;
using Holo;
using Holo.Configuration;
using ReactiveUI;
using ReactiveUI.Primitives;

namespace Ameko.ViewModels.Controls;

/// <summary>
/// One tab of the main window: an open document and the commands of its events grid.
/// </summary>
public partial class TabItemViewModel : ReactiveObject {
	public Workspace Workspace { get; }
	public IFileSystem FileSystem { get; }

	/// <summary>Puts text on the system clipboard.</summary>
	public Interaction<string, RxVoid> CopyToClipboard { get; } = new();

	/// <summary>Reads the text on the system clipboard.</summary>
	public Interaction<RxVoid, string?> ReadClipboard { get; } = new();

	/// <summary>Shows PasteOverDialog; gives its message, or null when it was closed without one.</summary>
	public Interaction<PasteOverDialogViewModel, PasteOverDialogClosedMessage?> ShowPasteOverDialog { get; } = new();

	/// <summary>Shows StyleEditorDialog; gives its message, or null when it was closed without one.</summary>
	public Interaction<StyleEditorDialogViewModel, StyleEditorDialogClosedMessage?> ShowStyleEditorDialog { get; } = new();
	/// <summary>The program's configuration (grid and reference font size, grid padding), set by the main window.</summary>
	[Reactive] public partial GlobalConfiguration Configuration { get; set; } = new();

	/// <summary>How the grid counts CPS and past which value it marks an event; set by the main window.</summary>
	[Reactive] public partial CpsRules? CpsRules { get; set; }

	/// <summary>The reference document attached to this tab; null when none is.</summary>
	[Reactive] public partial Document? Reference { get; set; }

	/// <summary>The reference's lines that overlap the selected event's time.</summary>
	[ObservableAsProperty] public partial string? ReferenceText { get; }

	public TabItemViewModel(Workspace workspace, IFileSystem fileSystem) {
		Workspace = workspace;
		FileSystem = fileSystem;
		_referenceTextHelper = this.WhenAnyValue(x => x.Reference, x => x.Workspace.SelectedEvent, (r, e) => r is null || e is null ? "" :
				string.Join(Environment.NewLine, r.Events.Where(x => !x.IsComment && x.Start.TotalMilliseconds < e.End.TotalMilliseconds
					&& x.End.TotalMilliseconds > e.Start.TotalMilliseconds).Select(x => x.Text)))
			.ToProperty(this, x => x.ReferenceText);

		CopyEventsCommand = ReactiveCommand.CreateFromTask(async () => {
			var lines = SelectedInDocumentOrder().Select(e => e.AsAss());
			await CopyToClipboard.Handle(string.Join(Environment.NewLine, lines));
		});
		PasteOverCommand = ReactiveCommand.CreateFromTask(async () => {
			var text = await ReadClipboard.Handle(RxVoid.Default);
			if (string.IsNullOrEmpty(text)) return;
			var message = await ShowPasteOverDialog.Handle(new PasteOverDialogViewModel(null, null, FileSystem));
			if (message is not null) PasteOver(text, message);
		});
		EditStyleCommand = ReactiveCommand.CreateFromTask(async () => {
			var doc = Workspace.Document;
			if (doc.Styles.FirstOrDefault(s => s.Name == Workspace.SelectedEvent?.Style) is not { } style) return;
			var message = await ShowStyleEditorDialog.Handle(new StyleEditorDialogViewModel(null, null, FileSystem, style, doc));
			if (message is not null) ReplaceStyle(style, message.Style);
		});
	}

	/// <summary>
	/// Puts <paramref name="edited"/> in the place of <paramref name="style"/>; the events that used
	/// the style follow its new name.
	/// </summary>
	public void ReplaceStyle(Style style, Style edited) {
		foreach (var e in Workspace.Document.Events.Where(e => e.Style == style.Name)) e.Style = edited.Name;
		Workspace.Document.Styles[Workspace.Document.Styles.IndexOf(style)] = edited;
		Workspace.Commit();
	}

	/// <summary>
	/// Replaces the chosen fields of the selected events with those of the events in
	/// <paramref name="clipboardText"/>, in order, and remembers the choice. Text that holds no
	/// event lines is pasted over the selected events' text, a line each.
	/// </summary>
	public void PasteOver(string clipboardText, PasteOverDialogClosedMessage message) {
		message.Settings.Save(FileSystem);
		var lines = clipboardText.Split('\n', StringSplitOptions.RemoveEmptyEntries).Select(l => l.TrimEnd('\r')).ToList();
		var isAss = lines.All(l => l.StartsWith("Dialogue:") || l.StartsWith("Comment:"));
		var copied = lines.Select(l => isAss ? Event.FromAss(0, l) : new Event(0) { Text = l }).ToList();
		var fields = isAss ? message.Fields : message.Fields & EventField.Text;
		var targets = SelectedInDocumentOrder();
		for (var i = 0; i < targets.Count && i < copied.Count; i++)
			targets[i].SetFields(fields, copied[i]);
		if (targets.Count > 0 && copied.Count > 0) Workspace.Commit();
	}

	/// <summary>Makes the saved document at <paramref name="path"/> this tab's reference.</summary>
	public void AttachReference(string path) => Reference = Document.Parse(FileSystem.File.ReadAllText(path));

	private List<Event> SelectedInDocumentOrder() =>
		Workspace.Document.Events.Where(Workspace.SelectedEventCollection.Contains).ToList();

	#region Commands

	public ICommand CopyEventsCommand { get; }
	public ICommand PasteOverCommand { get; }
	public ICommand EditStyleCommand { get; }

	#endregion
}
