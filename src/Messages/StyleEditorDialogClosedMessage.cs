/*
 * Immutable carrier for a Style, set once through the constructor.
 */
using AssCS;

namespace Ameko.Messages;

public class StyleEditorDialogClosedMessage
{
    public StyleEditorDialogClosedMessage(Style style)
    {
        Style = style;
    }

    public Style Style { get; }
}
