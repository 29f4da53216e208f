/*
 * Carries an integer TrackIndex, fixed at construction with no range check.
 */
namespace Ameko.Messages;

public class SelectTrackMessage
{
    public SelectTrackMessage(int trackIndex)
    {
        TrackIndex = trackIndex;
    }
    public int TrackIndex { get; }
}
