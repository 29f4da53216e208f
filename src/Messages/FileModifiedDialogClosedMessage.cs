/*
 * Immutable carrier for a FileModifiedDialogClosedResult, fixed at construction and read-only
 * afterwards.
 */
namespace Ameko.Messages;

public class FileModifiedDialogClosedMessage
{
    public FileModifiedDialogClosedMessage(FileModifiedDialogClosedResult result)
    {
        Result = result;
    }

    public FileModifiedDialogClosedResult Result { get; }
}
