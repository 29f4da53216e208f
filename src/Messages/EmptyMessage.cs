/*
 * Sealed message type holding no data, built by a parameterless constructor.
 */
namespace Ameko.Messages;

public sealed class EmptyMessage
{
    public EmptyMessage()
    {
    }
}
