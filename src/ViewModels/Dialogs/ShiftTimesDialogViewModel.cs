using System.IO.Abstractions;
using Ameko.DataModels;
using Ameko.DataModels.Dialogs;
using Ameko.Messages;
using AssCS;
using Microsoft.Extensions.Logging;
using ReactiveUI;
using ReactiveUI.Primitives;

namespace Ameko.ViewModels.Dialogs;

/// <summary>
/// Shift times: collects by how much (a time, frames or milliseconds), which way, for which events
/// and on which times; whoever shows the dialog moves the times when it confirms.
/// </summary>
public partial class ShiftTimesDialogViewModel : TestableContentDialogViewModel {
	[Reactive] public partial ShiftTimesType ShiftTimesType { get; set; } = ShiftTimesType.Time;
	public Time ShiftTime { get; } = new();
	[Reactive] public partial int ShiftFrames { get; set; }
	[Reactive] public partial int ShiftMilliseconds { get; set; }
	[Reactive] public partial ShiftTimesDirection ShiftTimesDirection { get; set; } = ShiftTimesDirection.Forward;
	[Reactive] public partial ShiftTimesFilter ShiftTimesFilter { get; set; } = ShiftTimesFilter.AllEvents;
	[Reactive] public partial ShiftTimesTarget ShiftTimesTarget { get; set; } = ShiftTimesTarget.Both;
	[Reactive] public partial bool IsVideoLoaded { get; set; }

	public ShiftTimesDialogViewModel(ILoggerFactory? lf, AmekoSettings? ss, IFileSystem? fs) : base(lf, ss, fs) {
		ConfirmCommand = ReactiveCommand.Create(() => new EmptyMessage());
	}

	#region Commands

	public ReactiveCommand<RxVoid, EmptyMessage> ConfirmCommand { get; }

	#endregion
}
