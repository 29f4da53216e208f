using AssCS;

namespace Ameko.Messages;

/// <summary>
/// Fields is stored exactly as passed and has no setter afterwards.
/// </summary>
public class PasteOverDialogClosedMessage
{
    public PasteOverDialogClosedMessage(EventField fields)
    {
        Fields = fields;
    }

    public EventField Fields { get; }
}
