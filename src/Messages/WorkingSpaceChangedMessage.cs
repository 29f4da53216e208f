/*
 * Message class with no members, so its instances carry no data.
 */
namespace Ameko.Messages;

public class WorkingSpaceChangedMessage
{
}
