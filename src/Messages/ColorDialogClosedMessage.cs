/*
 * Immutable carrier for a Color, set once through the constructor.
 */
using AssCS;

namespace Ameko.Messages;

public class ColorDialogClosedMessage
{
    public ColorDialogClosedMessage(Color color)
    {
        Color = color;
    }

    public Color Color { get; }
}
