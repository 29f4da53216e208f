using Ameko.DataModels;
using Ameko.Messages;
using Ameko.ViewModels.Dialogs;
using AssCS;
using Holo;
using ReactiveUI;

namespace Ameko.ViewModels.Windows;

/// <summary>
/// The Timing menu: Jump To and Shift Times on the selected tab's document and video.
/// </summary>
public partial class MainWindowViewModel {
	/// <summary>Shows JumpDialog; gives its message, or null when closed without one.</summary>
	public Interaction<JumpDialogViewModel, JumpDialogClosedMessage?> ShowJumpDialog { get; } = new();

	/// <summary>Shows ShiftTimesDialog; gives a message when it is confirmed, or null.</summary>
	public Interaction<ShiftTimesDialogViewModel, EmptyMessage?> ShowShiftTimesDialog { get; } = new();

	private async Task JumpTo() {
		if (SelectedTab?.Workspace is not { } ws) return;
		var media = ws.MediaController;
		var (frame, time) = (media.CurrentFrame, media.CurrentTime);
		var vm = new JumpDialogViewModel(null, null, FileSystem) {
			IsVideoLoaded = media.IsVideoLoaded, Frame = frame, Time = media.CurrentTime,
			Line = Math.Max(1, ws.Document.Events.IndexOf(ws.SelectedEvent!) + 1),
		};
		if (await ShowJumpDialog.Handle(vm) is { } message) Jump(ws, message, frame, time);
	}

	/// <summary>
	/// Selects and scrolls to the message's line; with a video, seeks to its frame, or else to its
	/// time, whichever the user changed from the <paramref name="frame"/> and <paramref name="time"/> the dialog showed.
	/// </summary>
	public static void Jump(Workspace ws, JumpDialogClosedMessage message, int frame, Time time) {
		if (message.Line > 0 && ws.Document.Events.ElementAtOrDefault(message.Line - 1) is { } e) {
			ws.SetSelection(e, [e]);
			MessageBus.Current.SendMessage(new ScrollIntoViewMessage(e));
		}
		var media = ws.MediaController;
		if (!media.IsVideoLoaded) return;
		if (message.Frame != frame) media.SeekTo(message.Frame);
		else if (!message.Time.Equals(time)) media.SeekTo(message.Time);
	}

	private async Task ShiftTimes() {
		if (SelectedTab?.Workspace is not { } ws) return;
		var vm = new ShiftTimesDialogViewModel(null, null, FileSystem) { IsVideoLoaded = ws.MediaController.IsVideoLoaded };
		if (await ShowShiftTimesDialog.Handle(vm) is not null) ShiftTimes(ws, vm);
	}

	/// <summary>
	/// Moves the chosen times of the chosen events by the dialog's amount; by frames, a time moves
	/// from its frame's start to the start of the frame that many later or earlier. No time goes below zero.
	/// </summary>
	public static void ShiftTimes(Workspace ws, ShiftTimesDialogViewModel vm) {
		var media = ws.MediaController;
		var sign = vm.ShiftTimesDirection == ShiftTimesDirection.Forward ? 1 : -1;
		Func<Time, Time> shift = vm.ShiftTimesType switch {
			ShiftTimesType.Frames => t => media.TimeFromFrame(Math.Max(0, media.FrameFromTime(t) + sign * vm.ShiftFrames)),
			ShiftTimesType.Time => t => Time.FromMilliseconds(t.TotalMilliseconds + sign * vm.ShiftTime.TotalMilliseconds),
			_ => t => Time.FromMilliseconds(t.TotalMilliseconds + sign * vm.ShiftMilliseconds),
		};
		var events = vm.ShiftTimesFilter == ShiftTimesFilter.AllEvents ? ws.Document.Events : ws.SelectedEventCollection;
		foreach (var e in events) {
			if (vm.ShiftTimesTarget != ShiftTimesTarget.End) e.Start = shift(e.Start);
			if (vm.ShiftTimesTarget != ShiftTimesTarget.Start) e.End = shift(e.End);
		}
		ws.Commit();
	}
}
