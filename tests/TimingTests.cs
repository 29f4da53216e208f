/*
 * Tests the jump and time-shift dialogs through MainWindowViewModel, along with the
 * digit-overwriting time box of the shift dialog. Open wraps a parsed three-event document in a
 * new workspace on the given file system, which is a mock one unless a real video is needed. Shift
 * and Jump register a handler for a single command call and dispose it afterwards, so each call
 * configures only the dialog that call raises. Times prints start-end pairs for compact checks.
 */
using System.IO.Abstractions;
using System.IO.Abstractions.TestingHelpers;
using Ameko.DataModels;
using Ameko.Messages;
using Ameko.ViewModels.Dialogs;
using Ameko.ViewModels.Windows;
using Ameko.Views.Controls;
using Ameko.Views.Dialogs;
using AssCS;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.Threading;
using Holo;
using ReactiveUI;
using ReactiveUI.Primitives;

namespace Ameko.Tests;

public class TimingTests
{
    private const string Three = """
        [Script Info]
        ScriptType: v4.00+

        [Events]
        Format: Layer, Start, End, Style, Name, MarginL, MarginR, MarginV, Effect, Text
        Dialogue: 0,0:00:01.00,0:00:03.50,Default,,0,0,0,,One
        Dialogue: 0,0:00:04.00,0:00:05.00,Default,,0,0,0,,Two
        Dialogue: 0,0:00:06.00,0:00:08.00,Default,,0,0,0,,Three
        """;

    private static (MainWindowViewModel Vm, Workspace Ws, IList<Event> Events) Open(IFileSystem? fs = null)
    {
        var vm = new MainWindowViewModel(fs ?? new MockFileSystem());
        var ws = vm.OpenWorkspace(new Workspace(Document.Parse(Three), 1)).Workspace;
        return (vm, ws, ws.Document.Events.ToList());
    }

    private static void Shift(MainWindowViewModel vm, Action<ShiftTimesDialogViewModel> choose)
    {
        using var _ = vm.ShowShiftTimesDialog.RegisterHandler(c =>
        {
            choose(c.Input);
            c.Input.ConfirmCommand.Execute().Subscribe(c.SetOutput);
        });
        vm.ShiftTimesCommand.Execute(null);
    }

    private static void Jump(MainWindowViewModel vm, Action<JumpDialogViewModel> choose)
    {
        using var _ = vm.ShowJumpDialog.RegisterHandler(c =>
        {
            choose(c.Input);
            c.Input.ConfirmCommand.Execute().Subscribe(c.SetOutput);
        });
        vm.JumpToCommand.Execute(null);
    }

    private static string Times(IEnumerable<Event> events) => string.Join(" ", events.Select(e => $"{e.Start}-{e.End}"));

    [AvaloniaFact]
    public void JumpToLineSelectsThatEventAndScrollsToIt()
    {
        var (vm, ws, events) = Open();
        var scrolled = new List<Event>();
        using var _ = MessageBus.Current.Listen<ScrollIntoViewMessage>().Subscribe(m => scrolled.Add(m.Event));

        Jump(vm, d => { Assert.False(d.IsVideoLoaded); d.Line = 2; });
        Assert.Same(events[1], ws.SelectedEvent);
        Assert.Equal([events[1]], ws.SelectedEventCollection);
        Assert.Equal([events[1]], scrolled);

        Jump(vm, d => d.Line = 9); // no such line: nothing moves
        Assert.Same(events[1], ws.SelectedEvent);
    }

    [AvaloniaFact]
    public void ShiftSelectedStartsBackStopsAtZero()
    {
        var (vm, ws, events) = Open();
        ws.SetSelection(events[0], [events[0], events[2]]);

        // Shifting the starts of the selected first and third events back by 1.5 s moves 1.00 s to
        // 0, where it stops, and 6.00 s to 4.50 s. The second event is untouched.
        Shift(vm, d =>
        {
            d.ShiftTime.Text = "0:00:01.50";
            d.ShiftTimesDirection = ShiftTimesDirection.Backward;
            d.ShiftTimesFilter = ShiftTimesFilter.SelectedEvents;
            d.ShiftTimesTarget = ShiftTimesTarget.Start;
        });
        Assert.Equal("0:00:00.00-0:00:03.50 0:00:04.00-0:00:05.00 0:00:04.50-0:00:08.00", Times(events));
        Assert.False(ws.IsSaved);

        // Only type, amount and target are set here, and the result moves every event's end
        // forward by 250 ms, including the unselected second event.
        Shift(vm, d => { d.ShiftTimesType = ShiftTimesType.Milliseconds; d.ShiftMilliseconds = 250; d.ShiftTimesTarget = ShiftTimesTarget.End; });
        Assert.Equal("0:00:00.00-0:00:03.75 0:00:04.00-0:00:05.25 0:00:04.50-0:00:08.25", Times(events));
    }

    [AvaloniaFact]
    public void ShiftByFramesAtAFractionalRateAndJumpToFrameOrTime()
    {
        var (vm, ws, events) = Open(new FileSystem());
        var media = ws.MediaController;
        _ = vm.SelectedTab!.OpenVideo(VideoTests.Video.Value); // 24000/1001 fps
        Ui.PumpUntil(() => media.IsVideoLoaded && media.RenderedFrame is not null);

        // 24 frames at 24000/1001 fps: from each time's frame start to the start of the frame 24 later.
        Shift(vm, d => { d.ShiftTimesType = ShiftTimesType.Frames; d.ShiftFrames = 24; });
        Assert.Equal("0:00:01.96-0:00:04.46", Times(events.Take(1)));
        // Start 1.00 s lies in frame 23, and frame 23 + 24 = 47 starts at 1960.3 ms, rounded up to
        // 1961. End 3.50 s lies in frame 83, and frame 107 starts at 4462.8 ms, rounded up to
        // 4463.
        Assert.Equal((1961, 4463), (events[0].Start.TotalMilliseconds, events[0].End.TotalMilliseconds));

        Jump(vm, d => { Assert.True(d.IsVideoLoaded); d.Frame = 30; });
        Assert.Equal(30, media.CurrentFrame);
        Jump(vm, d => d.Time.Text = "0:00:01.50");
        // 1.50 s divided by 41.708 ms per frame is 35.96, which falls inside frame 35.
        Assert.Equal(35, media.CurrentFrame);
        media.CloseVideo();
    }

    [AvaloniaFact]
    public void TimeBoxOverwritesDigitsAsTyped()
    {
        var vm = new ShiftTimesDialogViewModel(null, null, new MockFileSystem());
        var window = new ShiftTimesDialog { ViewModel = vm };
        window.Show();
        Dispatcher.UIThread.RunJobs();
        var box = window.FindControl<TimeTextBox>("TimeBox")!;
        box.Focus();
        // With the caret at the start, each typed digit replaces the next digit of the time,
        // skipping the separators.
        box.CaretIndex = 0;

        window.KeyTextInput("0010250");
        // 0010250 fills the digits to 0:01:02.50, which is 62,500 ms.
        Assert.Equal(62500, vm.ShiftTime.TotalMilliseconds);
        window.KeyTextInput("x:");
        // Typed non-digits leave the text unchanged. After the backspace, the 7 lands on the last
        // hundredths digit, giving 0:01:02.57, or 62,570 ms.
        window.KeyPressQwerty(PhysicalKey.Backspace, RawInputModifiers.None);
        window.KeyTextInput("7");
        Assert.Equal(("0:01:02.57", 62570L), (box.Text, vm.ShiftTime.TotalMilliseconds));
        window.Close();
    }
}
