/*
 * Carries a frame number, line number and Time from construction; all three properties remain
 * publicly settable afterwards.
 */
using AssCS;

namespace Ameko.Messages;

public class JumpDialogClosedMessage
{
    public JumpDialogClosedMessage(int frame, int line, Time time)
    {
        Frame = frame;
        Line = line;
        Time = time;
    }
    
    public int Frame { get; set; }
    public int Line { get; set; }
    public Time Time { get; set; }
}
