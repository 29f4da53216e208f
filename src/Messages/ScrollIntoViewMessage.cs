/*
 * Immutable carrier for one Event, set once through the constructor.
 */
using AssCS;

namespace Ameko.Messages;

public class ScrollIntoViewMessage
{
    public ScrollIntoViewMessage(Event @event)
    {
        Event = @event;
    }
    public Event Event { get; }
}
