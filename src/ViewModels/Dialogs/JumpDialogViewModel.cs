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

public partial class JumpDialogViewModel : TestableContentDialogViewModel {
	[Reactive] public Time Time { get; set; }
	[Reactive] public int Line { get; set; }

	/// <summary>
	/// Constructor solely for the purpose of xaml designer.
	/// </summary>
	[ExcludeFromCodeCoverage]
	public JumpDialogViewModel() : this(null!, null!, null!) { }

	public JumpDialogViewModel(ILoggerFactory? lf, AmekoSettings? ss, IFileSystem? fs) :
		base(lf, ss, fs) {

		// The command only builds the close message from the current Time and Line; it does not
		// move anything, so whoever handles the message performs the jump.
		ConfirmCommand = ReactiveCommand.Create(
			() => new JumpDialogClosedMessage(new LineJumper() {
				BaseTime = Time,
				LineNumber = Line
			})
		);
	}

	#region Commands

	public ReactiveCommand<RxVoid, JumpDialogClosedMessage> ConfirmCommand { get; }

	#endregion
}
