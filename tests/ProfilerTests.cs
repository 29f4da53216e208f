/*
 * Drives the profiler dialog's view model against the sample subtitle. Open triggers the profile
 * command and captures the dialog view model from its interaction. Run starts a profile and pumps
 * until it finishes. The tests check which events each target covers, their order and totals, the
 * exported text file, and how the render size is chosen.
 */
using System.IO.Abstractions;
using Ameko.ViewModels.Dialogs;
using Avalonia.Headless.XUnit;
using Holo.Models;
using ReactiveUI;
using ReactiveUI.Primitives;

namespace Ameko.Tests;

public class ProfilerTests
{
    private static (ProfilerDialogViewModel Profiler, IFileSystem Fs, Holo.Workspace Ws) Open()
    {
        var (vm, fs) = DocumentTests.OpenSample();
        ProfilerDialogViewModel? profiler = null;
        // The handler only captures the view model and completes the interaction.
        vm.ShowProfilerDialog.RegisterHandler(c => { profiler = c.Input; c.SetOutput(RxVoid.Default); });
        vm.ProfileSubtitlesCommand.Execute(null);
        Ui.PumpUntil(() => profiler is not null);
        return (profiler!, fs, vm.SelectedTab!.Workspace);
    }

    private static ProfileResult Run(ProfilerDialogViewModel profiler)
    {
        // Clearing Result first makes the wait below end on this run's result, not the previous
        // one.
        profiler.Result = null;
        profiler.StartCommand.Execute(null);
        Ui.PumpUntil(() => profiler.Result is not null && !profiler.IsProcessing);
        return profiler.Result!;
    }

    [AvaloniaFact]
    public void ProfilesTheWholeScriptSlowestFirstAndExports()
    {
        var (profiler, fs, ws) = Open();
        // Export is unavailable until a profile exists.
        Assert.False(profiler.ExportCommand.CanExecute(null));
        var progress = new List<double>();
        var processing = false;
        profiler.WhenAnyValue(x => x.CurrentProgress).Subscribe(progress.Add);
        profiler.WhenAnyValue(x => x.IsProcessing).Subscribe(p => processing |= p);

        var result = Assert.IsType<ScriptProfileResult>(Run(profiler));
        Assert.True(processing);
        // Progress reports some value strictly between 0 and 1 and ends at exactly 1.
        Assert.Contains(progress, p => p is > 0 and < 1);
        Assert.Equal(1, progress[^1]);
        Assert.Equal(ws.Document.Events.Select(e => e.Id).Order(), result.Events.Select(e => e.Event.Id).Order());
        // Events are sorted slowest first, and the total is the sum of their times.
        Assert.Equal(result.Events.OrderByDescending(e => e.Elapsed), result.Events);
        Assert.All(result.Events, e => Assert.True(e.Elapsed > TimeSpan.Zero));
        Assert.Equal(result.Events.Sum(e => e.Elapsed.Ticks), result.Total.Ticks);
        // With no override, the size comes from PlayResX and PlayResY.
        Assert.Equal((640, 360), (result.Width, result.Height));
        Assert.Equal("Whole script profile", profiler.Description);

        fs.Directory.CreateDirectory("/out");
        profiler.SaveProfileDialog.RegisterHandler(c => c.SetOutput("/out/profile.txt"));
        profiler.ExportCommand.Execute(null);
        Ui.PumpUntil(() => fs.File.Exists("/out/profile.txt"));
        var lines = fs.File.ReadAllLines("/out/profile.txt");
        Assert.Equal("640x360", lines[0]);
        // After the size header, each event gets one tab-separated row in result order, starting
        // with its time and then its id. The total follows the rows.
        Assert.Equal(result.Events.Select(e => $"{e.Milliseconds} ms\t#{e.Event.Id}"), lines[1..4].Select(l => string.Join('\t', l.Split('\t')[..2])));
        Assert.Contains("Hello, world", lines[1..4].First(l => l.Contains($"#{ws.Document.Events[0].Id}\t")));
        Assert.Equal($"Total: {result.TotalMilliseconds} ms", lines[4]);
    }

    [AvaloniaFact]
    public void SelectionAndLineProfileOnlyTheirEvents()
    {
        var (profiler, _, ws) = Open();
        // An empty selection gives an empty result with a zero total rather than failing.
        ws.SetSelection(null, []);
        profiler.SelectedTarget = ProfileTarget.Selection;
        var empty = Assert.IsType<SelectionProfileResult>(Run(profiler));
        Assert.Empty(empty.Events);
        Assert.Equal(TimeSpan.Zero, empty.Total);
        Assert.Equal("Selection profile", profiler.Description);

        var (third, first) = (ws.Document.Events[2], ws.Document.Events[0]);
        // The first argument is the active event. Selection profiles both selected events, while
        // Line profiles only the active one.
        ws.SetSelection(third, [first, third]);
        Assert.Equal([first.Id, third.Id], Run(profiler).Events.Select(e => e.Event.Id).Order());

        profiler.SelectedTarget = ProfileTarget.Line;
        var line = Assert.IsType<LineProfileResult>(Run(profiler));
        Assert.Equal(third, Assert.Single(line.Events).Event);
        Assert.Equal("Current line profile", profiler.Description);
    }

    [AvaloniaFact]
    public void ViewportOverrideSetsTheRenderSize()
    {
        var (profiler, _, _) = Open();
        Assert.Equal((640, 360), (profiler.ViewportWidth, profiler.ViewportHeight));
        (profiler.ViewportWidth, profiler.ViewportHeight) = (320, 180);
        var script = Run(profiler);
        // Setting a size has no effect until OverrideViewportSize is turned on.
        Assert.Equal((640, 360), (script.Width, script.Height));

        profiler.OverrideViewportSize = true;
        var custom = Run(profiler);
        Assert.Equal((320, 180), (custom.Width, custom.Height));
        Assert.Equal(3, custom.Events.Count);
    }
}
