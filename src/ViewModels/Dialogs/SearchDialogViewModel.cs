/*
 * Scans the working space's events from the one after the selected event, testing each with Filter
 * against Query; the first match becomes the whole selection and the grid is asked, over
 * MessageBus, to scroll to it, while a full pass with no match is only logged.
 */
using System.IO.Abstractions;
using Ameko.DataModels;
using Ameko.DataModels.Dialogs;
using Ameko.Messages;
using Holo;
using Microsoft.Extensions.Logging;
using ReactiveUI;
using ReactiveUI.Primitives;

namespace Ameko.ViewModels.Dialogs;

/// <summary>
/// Search: Find selects the next event of the working space whose chosen field holds the query,
/// wrapping at the end, and scrolls the grid to it.
/// </summary>
public partial class SearchDialogViewModel : TestableContentDialogViewModel {
	private readonly ProjectProvider _projectProvider;

	[Reactive] public partial string Query { get; set; } = string.Empty;
	[Reactive] public partial SearchFilter Filter { get; set; } = SearchFilter.Text;

	public SearchDialogViewModel(ILoggerFactory? lf, AmekoSettings? ss, IFileSystem? fs, ProjectProvider projectProvider) :
		base(lf, ss, fs) {
		_projectProvider = projectProvider;
		FindCommand = ReactiveCommand.Create(Find);
	}

	private void Find() {
		// An empty query or no working space returns at once, without logging.
		if (_projectProvider.Current.WorkingSpace is not { } ws || string.IsNullOrEmpty(Query)) return;
		var events = ws.Document.Events;
		var current = ws.SelectedEvent is null ? -1 : events.IndexOf(ws.SelectedEvent);
		for (var step = 1; step <= events.Count; step++) {
			// With no selection, or one not in the list, current is -1 and the scan starts at
			// index 0; otherwise it wraps and tests the selected event last. Example: 5 events,
			// selection at 3: steps 1 to 5 visit 4, 0, 1, 2, 3.
			var e = events[(current + step + events.Count) % events.Count];
			if (!Filter.Matches(e, Query)) continue;
			ws.SetSelection(e, [e]);
			MessageBus.Current.SendMessage(new ScrollIntoViewMessage(e));
			return;
		}
		Logger.LogInformation("No event holds {Query}", Query);
	}

	#region Commands

	public ReactiveCommand<RxVoid, RxVoid> FindCommand { get; }

	#endregion
}
