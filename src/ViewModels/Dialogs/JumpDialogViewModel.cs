using System.Diagnostics.CodeAnalysis;
using System.IO.Abstractions;
using AssCS;
using Ameko.DataModels;
using Ameko.DataModels.Dialogs;
using Ameko.Localisation;
using Ameko.Messages;
using Microsoft.Extensions.Logging;
using ReactiveUI;
using ReactiveUI.Primitives;
using Time = AssCS.Time;

namespace Ameko.ViewModels.Dialogs;

/// <summary>
/// Jump to: collects a line number (from 1) and, with a video loaded, a frame or a time.
/// </summary>
public partial class JumpDialogViewModel : TestableContentDialogViewModel {
	[Reactive] public partial Time Time { get; set; } = new();
	[Reactive] public partial int Line { get; set; }
	[Reactive] public partial int Frame { get; set; }
	[Reactive] public partial bool IsVideoLoaded { get; set; }

	/// <summary>
	/// Constructor solely for the purpose of xaml designer.
	/// </summary>
	[ExcludeFromCodeCoverage]
	public JumpDialogViewModel() : this(null!, null!, null!) { }

	public JumpDialogViewModel(ILoggerFactory? lf, AmekoSettings? ss, IFileSystem? fs) :
		base(lf, ss, fs) {

		// The command only builds the close message from the current Frame, Time and Line; it does not
		// move anything, so whoever handles the message performs the jump.
		ConfirmCommand = ReactiveCommand.Create(
			() => new JumpDialogClosedMessage(Frame, Line, Time)
		);
	}

	#region Commands

	public ReactiveCommand<RxVoid, JumpDialogClosedMessage> ConfirmCommand { get; }

	#endregion
}
