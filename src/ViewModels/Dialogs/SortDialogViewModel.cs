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
/// Sort lines: reorders the working space's events by <see cref="Option"/>, then by
/// <see cref="Option2"/> (unless it is <see cref="SearchFilter.None"/>), each ascending or descending.
/// </summary>
public partial class SortDialogViewModel : TestableContentDialogViewModel {
	[Reactive] public partial SearchFilter Option { get; set; } = SearchFilter.Start;
	[Reactive] public partial SearchFilter Option2 { get; set; } = SearchFilter.None;
	[Reactive] public partial bool Descending { get; set; }
	[Reactive] public partial bool Descending2 { get; set; }

	public SortDialogViewModel(ILoggerFactory? lf, AmekoSettings? ss, IFileSystem? fs, ProjectProvider projectProvider) :
		base(lf, ss, fs) {
		SortCommand = ReactiveCommand.Create(() => {
			if (projectProvider.Current.WorkingSpace is { } ws) Sort(ws);
			return new EmptyMessage();
		});
	}

	private void Sort(Workspace ws) {
		var events = ws.Document.Events;
		var sorted = Descending ? events.OrderByDescending(e => Option.Key(e)) : events.OrderBy(e => Option.Key(e));
		if (Option2 != SearchFilter.None)
			sorted = Descending2 ? sorted.ThenByDescending(e => Option2.Key(e)) : sorted.ThenBy(e => Option2.Key(e));
		var order = sorted.ToList();
		// The events grid does not redraw on Move, so the list is refilled and the selection put back.
		var (active, selection) = (ws.SelectedEvent, ws.SelectedEventCollection.ToList());
		events.Clear();
		foreach (var e in order) events.Add(e);
		ws.SetSelection(active, selection);
		ws.Commit();
	}

	#region Commands

	public ReactiveCommand<RxVoid, EmptyMessage> SortCommand { get; }

	#endregion
}
