/*
 * Tests video loading, playback, seeking, track choice, frame saving and frame-time arithmetic
 * through TabItemViewModel and its MediaController. Video builds a test clip with ffmpeg the first
 * time a test reads it, and later tests reuse that path. OpenTab retimes the sample's first event
 * to 0.50–1.50 s so it falls inside the two-second clip, opens the clip through the tab's dialog
 * and waits until a frame is rendered. Save answers the save-frame dialog with a file beside the
 * video and returns the bytes written.
 */
using System.Diagnostics;
using System.IO.Abstractions;
using System.Windows.Input;
using Ameko.Messages;
using Ameko.ViewModels.Controls;
using Ameko.Views.Controls;
using AssCS;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Headless.XUnit;
using Holo;
using Holo.Media;
using ReactiveUI;
using ReactiveUI.Primitives;

namespace Ameko.Tests;

public class VideoTests
{
    // Two seconds at 24000/1001 fps (48 frames), 160x90, two audio tracks; made once with ffmpeg.
    internal static readonly Lazy<string> Video = new(() =>
    {
        var dir = Directory.CreateTempSubdirectory("ameko-video-").FullName;
        var path = Path.Combine(dir, "test.mkv");
        // testsrc supplies the picture and two sine sources supply the audio. The three -map
        // options keep all three streams, and the title metadata names the two audio tracks.
        var ffmpeg = Process.Start("ffmpeg", ["-v", "error", "-y", "-f", "lavfi", "-i", "testsrc=size=160x90:rate=24000/1001:duration=2",
            "-f", "lavfi", "-i", "sine=d=2", "-f", "lavfi", "-i", "sine=f=880:d=2", "-map", "0", "-map", "1", "-map", "2",
            "-c:v", "libx264", "-preset", "ultrafast", "-c:a", "aac", "-metadata:s:a:0", "title=English", "-metadata:s:a:1", "title=Japanese", path]);
        ffmpeg.WaitForExit();
        // A non-zero exit fails whichever test first reads Video.
        Assert.Equal(0, ffmpeg.ExitCode);
        return path;
    });

    private static TabItemViewModel OpenTab()
    {
        var doc = Document.Parse(DocumentTests.Sample.Replace("Dialogue: 0,0:00:01.00,0:00:03.50", "Dialogue: 0,0:00:00.50,0:00:01.50"));
        var tab = new TabItemViewModel(new Workspace(doc, 1), new FileSystem());
        tab.OpenVideoDialog.RegisterHandler(c => c.SetOutput(Video.Value));
        tab.OpenVideoCommand.Execute(null);
        var media = tab.Workspace.MediaController;
        Ui.PumpUntil(() => media.IsVideoLoaded && media.RenderedFrame is not null);
        Assert.True(media.IsVideoLoaded);
        return tab;
    }

    private static byte[] Save(TabItemViewModel tab, ICommand command, string name)
    {
        var path = Path.Combine(Path.GetDirectoryName(Video.Value)!, name);
        // The old file is deleted first so the wait below sees only the file this call writes.
        File.Delete(path);
        string? suggested = null;
        using var handler = tab.SaveFrameDialog.RegisterHandler(c => { suggested = c.Input; c.SetOutput(path); });
        command.Execute(null);
        Ui.PumpUntil(() => File.Exists(path));
        Assert.Equal(Path.GetDirectoryName(Video.Value), Path.GetDirectoryName(suggested)); // frames go beside the video
        return File.ReadAllBytes(path);
    }

    [AvaloniaFact]
    public void VideoLoadsSeeksPlaysPausesAndCloses()
    {
        var tab = OpenTab();
        var media = tab.Workspace.MediaController;
        Assert.False(tab.IsIndexing);
        Assert.Equal(1, tab.IndexingProgress);
        Assert.Equal((48, 160, 90), (media.VideoInfo!.FrameCount, media.VideoInfo.Width, media.VideoInfo.Height));
        Assert.Equal(0, media.CurrentFrame);

        media.CurrentFrame = 12;
        // Frame 12 starts at 12 × 1001 / 24 = 500.5 ms, which rounds up to 501.
        Assert.Equal(Time.FromMilliseconds(501), media.CurrentTime);

        tab.PlayPauseCommand.Execute(null);
        Assert.True(media.IsVideoPlaying);
        // Playback advances on its own clock, so the test pumps until the frame has moved past 16.
        Ui.PumpUntil(() => media.CurrentFrame > 16);
        Assert.True(media.CurrentFrame > 16);

        // Dragging the seek bar pauses the tab the shared video area shows now, and ending the drag resumes it.
        var area = new TabItemVideoArea { ViewModel = new TabItemViewModel(new Workspace(new Document(), 2), new FileSystem()) };
        new Window { Content = area }.Show();
        // The area is bound to a different tab first and then switched, so the drag must act on
        // the tab shown now.
        area.ViewModel = tab;
        var seekBar = area.FindControl<SeekSlider>("SeekBar")!;
        seekBar.RaiseEvent(new VectorEventArgs { RoutedEvent = Thumb.DragStartedEvent });
        Assert.True(media.IsPaused);
        Assert.False(media.IsVideoPlaying);
        var paused = media.CurrentFrame;
        Thread.Sleep(200);
        Ui.Pump();
        Assert.Equal(paused, media.CurrentFrame);
        seekBar.RaiseEvent(new VectorEventArgs { RoutedEvent = Thumb.DragCompletedEvent });
        Assert.True(media.IsVideoPlaying);
        tab.PlayPauseCommand.Execute(null);
        Assert.False(media.IsVideoPlaying);
        // Play-pause after the drag stops playback, and the paused flag clears as well.
        Assert.False(media.IsPaused);

        // Played to the end, it stops on the last frame.
        media.SeekTo(44);
        media.Play();
        Ui.PumpUntil(() => !media.IsVideoPlaying);
        // Frame 47 is the last of the clip's 48 frames.
        Assert.Equal(47, media.CurrentFrame);

        tab.CloseVideoCommand.Execute(null);
        Assert.False(media.IsVideoLoaded);
        Assert.Null(media.RenderedFrame);
    }

    [AvaloniaFact]
    public void SelectionSeeksWhileAutoSeekIsOnAndPlaySelectionStopsAtItsEnd()
    {
        var tab = OpenTab();
        var media = tab.Workspace.MediaController;
        var events = tab.Workspace.Document.Events;

        // The third event starts at 6 s, past the video's end: the seek stops on the last frame.
        tab.Workspace.SetSelection(events[2], [events[2]]);
        Assert.Equal(47, media.CurrentFrame);

        // 0.50 s falls inside frame 11 (0.459-0.5005 s); the event first shows on frame 12.
        tab.Workspace.SetSelection(events[0], [events[0]]);
        Assert.Equal(12, media.CurrentFrame);

        // Auto-seek starts on, as the seeks above show; toggling turns it off, so selecting the
        // third event leaves the frame at 12.
        tab.ToggleAutoSeekCommand.Execute(null);
        tab.Workspace.SetSelection(events[2], [events[2]]);
        Assert.Equal(12, media.CurrentFrame);

        // Frame 36 starts at 1.5015 s, after the event's end at 1.5 s: the event shows on frames 12 to 35.
        tab.Workspace.SetSelection(events[0], [events[0]]);
        tab.PlaySelectionCommand.Execute(null);
        Ui.PumpUntil(() => !media.IsVideoPlaying);
        Assert.Equal(35, media.CurrentFrame);
    }

    [AvaloniaFact]
    public void ChangeTracksListsTheAudioTracksAndLoadsTheChosenOne()
    {
        var tab = OpenTab();
        var media = tab.Workspace.MediaController;
        Assert.Equal(0, media.AudioTrack);
        List<string>? listed = null;
        var index = 1;
        tab.ShowSelectTrackDialog.RegisterHandler(c =>
        {
            // Tracks are listed as title and codec with their index. If the index is not in the
            // list, the handler sends a SelectTrackMessage for that index directly.
            listed = c.Input.Tracks.Select(t => $"{t.Name}/{t.Index}").ToList();
            c.Input.SelectedTrack = c.Input.Tracks.FirstOrDefault(t => t.Index == index);
            if (c.Input.SelectedTrack is null) c.SetOutput(new SelectTrackMessage(index));
            else c.Input.SelectTrackCommand.Execute().Subscribe(c.SetOutput);
        });

        tab.ChangeTracksCommand.Execute(null);
        Ui.Pump();
        Assert.Equal(["English (aac)/0", "Japanese (aac)/1"], listed);
        Assert.Equal(1, media.AudioTrack);

        // A message naming no track of the video changes nothing.
        index = 5;
        tab.ChangeTracksCommand.Execute(null);
        Ui.Pump();
        Assert.Equal(1, media.AudioTrack);
    }

    [AvaloniaFact]
    public void SavedFramesHoldTheSubtitleOnTheVideoOrAlone()
    {
        var tab = OpenTab();
        tab.Workspace.MediaController.SeekTo(12);
        var full = Save(tab, tab.SaveFrameCommand, "full.png");
        var video = Save(tab, tab.SaveFrameVideoOnlyCommand, "video.png");
        var subs = Save(tab, tab.SaveFrameSubsOnlyCommand, "subs.png");
        // Each file must start with the PNG signature 0x89 'P' 'N' 'G'. At frame 12 the subtitle
        // makes the full frame differ from the video alone.
        Assert.All([full, video, subs], png => Assert.Equal(0x89504E47u, (uint)(png[0] << 24 | png[1] << 16 | png[2] << 8 | png[3])));
        Assert.NotEqual(full, video);

        // Frame 12, the event's first, holds it on the subtitles layer too. Frame 11 starts at 0.459 s
        // (counted from the video's first frame), before the event's 0.50 s: it is the video alone and
        // the subtitles layer is empty.
        tab.Workspace.MediaController.SeekTo(11);
        Assert.Equal(Save(tab, tab.SaveFrameCommand, "full2.png"), Save(tab, tab.SaveFrameVideoOnlyCommand, "video2.png"));
        // An empty subtitles layer encodes to a smaller PNG than one holding the event.
        Assert.True(Save(tab, tab.SaveFrameSubsOnlyCommand, "subs2.png").Length < subs.Length);
    }

    [AvaloniaFact]
    public void FrameTimeSeekBoundsAndDisplaySizeRules()
    {
        var media = OpenTab().Workspace.MediaController;

        // 24000/1001 fps: frame n starts at n * 41.7083 ms; times round up to the millisecond.
        Assert.Equal(42, media.TimeFromFrame(1).TotalMilliseconds);
        Assert.Equal(1919, media.TimeFromFrame(46).TotalMilliseconds);
        // Each frame's rounded start time maps back to that frame, so rounding up never crosses
        // into the next frame.
        Assert.All(Enumerable.Range(0, 48), n => Assert.Equal(n, media.FrameFromTime(media.TimeFromFrame(n))));
        // 41 ms comes before frame 1 starts, so it belongs to frame 0. With roundUp it gives the
        // first frame starting at or after it, frame 1.
        Assert.Equal(0, media.FrameFromTime(Time.FromMilliseconds(41)));
        Assert.Equal(1, media.FrameFromTime(Time.FromMilliseconds(41), roundUp: true));

        // Seeks outside the clip clamp to frame 0 or 47, whether given as a frame or as a time.
        media.SeekTo(-5);
        Assert.Equal(0, media.CurrentFrame);
        media.SeekTo(1000);
        Assert.Equal(47, media.CurrentFrame);
        media.SeekTo(Time.FromSeconds(60));
        Assert.Equal(47, media.CurrentFrame);

        Assert.Equal((160, 90, 0.0), (media.DisplayWidth, media.DisplayHeight, media.DisplayAngle));
        // Doubling the 160x90 clip gives 320x180, and a 90° rotation then swaps the two sides.
        media.ScaleFactor = ScaleFactor.Scales.Single(s => s.Multiplier == 2);
        Assert.Equal((320, 180), (media.DisplayWidth, media.DisplayHeight));
        media.RotationalFactor = RotationalFactor.Angles.Single(a => a.Angle == 90);
        Assert.Equal((180, 320, 90.0), (media.DisplayWidth, media.DisplayHeight, media.DisplayAngle));
        // At 45°, the box holding the rotated 320x180 picture has sides of (320 + 180) × cos 45° ≈
        // 353.6, rounded to 354.
        media.RotationalFactor = RotationalFactor.Angles.Single(a => a.Angle == 45);
        Assert.Equal((354, 354), (media.DisplayWidth, media.DisplayHeight));

        // Zoom steps through the scales and stops at either end.
        media.ScaleFactor = ScaleFactor.Scales[^2];
        media.Zoom(1);
        media.Zoom(1);
        Assert.Same(ScaleFactor.Scales[^1], media.ScaleFactor);
        media.Zoom(-1);
        Assert.Same(ScaleFactor.Scales[^2], media.ScaleFactor);
    }
}
