using Ameko.DataModels;
using AssCS;

namespace Ameko.Messages;

/// <summary>
/// Carries the confirmed settings and the fields they choose; neither has a setter afterwards.
/// </summary>
public class PasteOverDialogClosedMessage
{
    public PasteOverDialogClosedMessage(AmekoSettings settings)
    {
        Settings = settings;
        Fields = settings.PasteOverFields;
    }

    public AmekoSettings Settings { get; }

    public EventField Fields { get; }
}
