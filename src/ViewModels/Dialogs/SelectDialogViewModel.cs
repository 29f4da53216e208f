/*
 * Selects, in the current working space, every event that Filter matches against Query, makes the
 * first match the active event and asks the grid to scroll to it; the command returns an
 * EmptyMessage whether or not a working space exists.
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
/// Select lines: selects every event of the working space whose chosen field holds the query,
/// and none when nothing does.
/// </summary>
public partial class SelectDialogViewModel : TestableContentDialogViewModel {
	[Reactive] public partial string Query { get; set; } = string.Empty;
	[Reactive] public partial SearchFilter Filter { get; set; } = SearchFilter.Text;

	public SelectDialogViewModel(ILoggerFactory? lf, AmekoSettings? ss, IFileSystem? fs, ProjectProvider projectProvider) :
		base(lf, ss, fs) {
		SelectCommand = ReactiveCommand.Create(() => {
			if (projectProvider.Current.WorkingSpace is { } ws) {
				var matches = ws.Document.Events.Where(e => Filter.Matches(e, Query)).ToList();
				// With no matches, FirstOrDefault gives null and the list is empty, so the
				// selection is cleared and no scroll request is sent.
				ws.SetSelection(matches.FirstOrDefault(), matches);
				if (matches.Count > 0) MessageBus.Current.SendMessage(new ScrollIntoViewMessage(matches[0]));
			}
			return new EmptyMessage();
		});
	}

	#region Commands

	public ReactiveCommand<RxVoid, EmptyMessage> SelectCommand { get; }

	#endregion
}
