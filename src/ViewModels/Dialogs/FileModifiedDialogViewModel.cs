/*
 * Keeps the changed file's name and two commands, each returning a FileModifiedDialogClosedMessage
 * with a fixed result, Ignore or SaveAs; nothing is read or written here, so acting on the result
 * is left to whoever showed the dialog.
 */
using Ameko.DataModels;
using Ameko.DataModels.Dialogs;
using Ameko.Messages;
using Microsoft.Extensions.Logging;
using ReactiveUI;
using ReactiveUI.Primitives;
using System.IO.Abstractions;

namespace Ameko.ViewModels.Dialogs;

/// <summary>
/// Tells the user that another program changed the file of an open document.
/// </summary>
public partial class FileModifiedDialogViewModel : TestableContentDialogViewModel {
	public string FileName { get; }

	public FileModifiedDialogViewModel(ILoggerFactory? lf, AmekoSettings? ss, IFileSystem? fs, string fileName) :
		base(lf, ss, fs) {
		FileName = fileName;
		// Both commands take no parameter and have no condition, so either can run at any time.
		IgnoreCommand = ReactiveCommand.Create(
			() => new FileModifiedDialogClosedMessage(FileModifiedDialogClosedResult.Ignore));
		SaveAsCommand = ReactiveCommand.Create(
			() => new FileModifiedDialogClosedMessage(FileModifiedDialogClosedResult.SaveAs));
	}

	#region Commands

	public ReactiveCommand<RxVoid, FileModifiedDialogClosedMessage> IgnoreCommand { get; }
	public ReactiveCommand<RxVoid, FileModifiedDialogClosedMessage> SaveAsCommand { get; }

	#endregion
}
