using System.IO.Abstractions;
using System.Windows.Input;
using Ameko.DataModels;
using Ameko.Messages;
using Ameko.ViewModels.Dialogs;
using AssCS;
using Holo;
using Holo.Media;
using Holo.Configuration;
using Holo.Models;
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
	/// <summary>True while a video is being indexed; <see cref="IndexingProgress"/> runs from 0 to 1.</summary>
	[Reactive] public partial bool IsIndexing { get; set; }
	[Reactive] public partial double IndexingProgress { get; set; }

	/// <summary>Asks for a video file to open; gives its path, or null.</summary>
	public Interaction<RxVoid, string?> OpenVideoDialog { get; } = new();

	/// <summary>Shows SelectTrackDialog; gives its message, or null when it was closed without one.</summary>
	public Interaction<SelectTrackDialogViewModel, SelectTrackMessage?> ShowSelectTrackDialog { get; } = new();

	/// <summary>Puts a PNG image on the system clipboard.</summary>
	public Interaction<byte[], RxVoid> CopyImageToClipboard { get; } = new();

	/// <summary>Asks where to save a frame, from a suggested path (the folder the configuration names); gives the path, or null.</summary>
	public Interaction<string, string?> SaveFrameDialog { get; } = new();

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

		var media = workspace.MediaController;
		var loaded = media.WhenAnyValue(m => m.IsVideoLoaded);
		OpenVideoCommand = ReactiveCommand.CreateFromTask(async () => {
			if (await OpenVideoDialog.Handle(RxVoid.Default) is { } path) await OpenVideo(path);
		});
		ChangeTracksCommand = ReactiveCommand.CreateFromTask(async () => {
			var tracks = media.VideoInfo!.AudioTracks.Select((name, i) => new TrackInformation(name, i)).ToList();
			var vm = new SelectTrackDialogViewModel(null, null, FileSystem, tracks, media.AudioTrack);
			if (await ShowSelectTrackDialog.Handle(vm) is { } message) media.SetAudioTrack(message.TrackIndex);
		}, loaded);
		CloseVideoCommand = ReactiveCommand.Create(media.CloseVideo, loaded);
		PlayPauseCommand = ReactiveCommand.Create(() => {
			if (media.IsVideoPlaying) media.Stop();
			else media.Play();
		});
		PlaySelectionCommand = ReactiveCommand.Create(() => {
			if (Workspace.SelectedEvent is { } e) media.PlaySelection(e.Start, e.End);
		});
		ToggleAutoSeekCommand = ReactiveCommand.Create(() => { media.IsAutoSeekEnabled = !media.IsAutoSeekEnabled; });
		ToggleMuteCommand = ReactiveCommand.Create(() => { media.IsMuted = !media.IsMuted; });
		ZoomInCommand = ReactiveCommand.Create(() => media.Zoom(1));
		ZoomOutCommand = ReactiveCommand.Create(() => media.Zoom(-1));
		CopyFrameCommand = CopyFrame(FrameType.Full, loaded);
		CopyFrameVideoOnlyCommand = CopyFrame(FrameType.VideoOnly, loaded);
		CopyFrameSubsOnlyCommand = CopyFrame(FrameType.SubtitlesOnly, loaded);
		SaveFrameCommand = SaveFrame(FrameType.Full, loaded);
		SaveFrameVideoOnlyCommand = SaveFrame(FrameType.VideoOnly, loaded);
		SaveFrameSubsOnlyCommand = SaveFrame(FrameType.SubtitlesOnly, loaded);

		workspace.WhenAnyValue(w => w.SelectedEvent).Subscribe(e => {
			if (e is not null && media.IsAutoSeekEnabled) media.SeekTo(e.Start, true);
		});
	}

	/// <summary>Loads the video at <paramref name="path"/> into this tab, showing the indexing progress.</summary>
	public async Task<bool> OpenVideo(string path) {
		IndexingProgress = 0;
		IsIndexing = true;
		try {
			return await Workspace.MediaController.OpenVideoAsync(path, new Progress<double>(p => IndexingProgress = p),
				Configuration.AutoloadAudioTracks);
		}
		finally {
			IsIndexing = false;
		}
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

	private ICommand CopyFrame(FrameType type, IObservable<bool> canExecute) =>
		ReactiveCommand.CreateFromTask(async () => {
			await CopyImageToClipboard.Handle(await Workspace.MediaController.GetFrameAsync(type));
		}, canExecute);

	private ICommand SaveFrame(FrameType type, IObservable<bool> canExecute) =>
		ReactiveCommand.CreateFromTask(async () => {
			var media = Workspace.MediaController;
			var suffix = type switch { FrameType.VideoOnly => "_video", FrameType.SubtitlesOnly => "_subs", _ => "" };
			var name = $"{Path.GetFileNameWithoutExtension(media.VideoInfo!.Path)}_{media.CurrentFrame}{suffix}.png";
			var folder = Configuration.SaveFrames == SaveFramesLocation.WithSubtitles && Workspace.SavePath is { } subs
				? Path.GetDirectoryName(subs) : Path.GetDirectoryName(media.VideoInfo.Path);
			name = Path.Combine(folder ?? string.Empty, name);
			if (await SaveFrameDialog.Handle(name) is not { } path) return;
			FileSystem.File.WriteAllBytes(path, await media.GetFrameAsync(type));
		}, canExecute);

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
	public ICommand OpenVideoCommand { get; }
	public ICommand ChangeTracksCommand { get; }
	public ICommand CloseVideoCommand { get; }
	public ICommand PlayPauseCommand { get; }
	public ICommand PlaySelectionCommand { get; }
	public ICommand ToggleAutoSeekCommand { get; }
	public ICommand ToggleMuteCommand { get; }
	public ICommand ZoomInCommand { get; }
	public ICommand ZoomOutCommand { get; }
	public ICommand CopyFrameCommand { get; }
	public ICommand CopyFrameVideoOnlyCommand { get; }
	public ICommand CopyFrameSubsOnlyCommand { get; }
	public ICommand SaveFrameCommand { get; }
	public ICommand SaveFrameVideoOnlyCommand { get; }
	public ICommand SaveFrameSubsOnlyCommand { get; }

	#endregion
}
