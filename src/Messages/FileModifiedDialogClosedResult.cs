namespace Ameko.Messages;

/// <summary>
/// What the user chose when the open file was changed by another program.
/// </summary>
public enum FileModifiedDialogClosedResult {
	Ignore,
	SaveAs,
}
