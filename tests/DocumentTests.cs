/*
 * Exercises subtitle loading and saving end to end: the sample ASS text is parsed, edited, written
 * and parsed again, and the view models and headless windows are driven as a user would.
 * OpenSample puts the sample into an in-memory file system and opens it through the main window
 * view model, and the other test classes reuse it. UI tests pump the dispatcher after each action
 * so that bindings, commands and owned dialogs have settled before assertions run.
 */
using System.IO.Abstractions;
using System.IO.Abstractions.TestingHelpers;
using Ameko.Messages;
using Ameko.ViewModels.Controls;
using Ameko.ViewModels.Dialogs;
using Ameko.ViewModels.Windows;
using Ameko.Views.Dialogs;
using Ameko.Views.Windows;
using AssCS;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using ReactiveUI.Primitives;

namespace Ameko.Tests;

public class DocumentTests
{
    /// <summary>
    /// Covers each kind of line the parser handles. It has a script info comment and two styles
    /// with opposite bold and italic flags, a fractional size and a fractional outline. It also has
    /// a Comment event with nonzero layer, margins and effect, a dialogue text containing a comma,
    /// and an unknown [Fonts] section kept as raw lines.
    /// </summary>
    public const string Sample = """
        [Script Info]
        ; a comment
        Title: Sample
        ScriptType: v4.00+
        PlayResX: 640
        PlayResY: 360

        [V4+ Styles]
        Format: Name, Fontname, Fontsize, PrimaryColour, SecondaryColour, OutlineColour, BackColour, Bold, Italic, Underline, StrikeOut, ScaleX, ScaleY, Spacing, Angle, BorderStyle, Outline, Shadow, Alignment, MarginL, MarginR, MarginV, Encoding
        Style: Default,Arial,48,&H00FFFFFF,&H000000FF,&H00000000,&H80000000,-1,0,0,0,100,100,0,0,1,2,2,2,10,10,10,1
        Style: Sign,DejaVu Sans,30.5,&H0000FFFF,&H000000FF,&H00102030,&H00000000,0,-1,0,0,100,100,0,0,3,1.5,0,8,10,10,10,1

        [Events]
        Format: Layer, Start, End, Style, Name, MarginL, MarginR, MarginV, Effect, Text
        Dialogue: 0,0:00:01.00,0:00:03.50,Default,Alice,0,0,0,,Hello, world
        Comment: 1,0:00:04.00,0:00:05.00,Sign,,5,6,7,fx,{\i1}a note{\i0}
        Dialogue: 0,0:00:06.00,0:00:08.00,Default,Bob,0,0,0,,Third line

        [Fonts]
        fontname: x.ttf
        M0000
        """;

    /// <summary>
    /// The default path is the one the tests later read back. The same file system is returned so
    /// that saves can be checked on disk.
    /// </summary>
    internal static (MainWindowViewModel Vm, IFileSystem Fs) OpenSample(string path = "/subs/a.ass")
    {
        var fs = new MockFileSystem();
        fs.AddFile(path, new MockFileData(Sample));
        var vm = new MainWindowViewModel(fs);
        vm.OpenSubtitle(path);
        return (vm, fs);
    }

    [Fact]
    public void OpenAndSaveGivesTheSameEventsBack()
    {
        var (vm, fs) = OpenSample();
        var ws = vm.SelectedTab!.Workspace;
        Assert.Equal(3, ws.Document.Events.Count);
        ws.Document.Events[2].Text = "Edited";
        // After Commit the workspace reports unsaved changes, and the save below clears that.
        ws.Commit();
        Assert.False(ws.IsSaved);

        vm.SaveSubtitleCommand.Execute(null);

        Assert.True(ws.IsSaved);
        // Comparing each event's AsAss line checks that every field survives the write, not just
        // the edited text.
        var back = Document.Parse(fs.File.ReadAllText("/subs/a.ass"));
        Assert.Equal(ws.Document.Events.Select(e => e.AsAss()), back.Events.Select(e => e.AsAss()));
        Assert.Equal("Edited", back.Events[2].Text);
    }

    [Fact]
    public void AssRulesSurviveARoundTrip()
    {
        var doc = Document.Parse(Sample);
        var again = Document.Parse(doc.ToAss());

        // Serialising twice and comparing the output shows that the first parse lost nothing the
        // writer emits.
        Assert.Equal(doc.ToAss(), again.ToAss());
        var comment = again.Events[1];
        Assert.True(comment.IsComment);
        Assert.Equal((1, 4000L, 5000L, "Sign", 5, 6, 7, "fx"), (comment.Layer, comment.Start.TotalMilliseconds,
            comment.End.TotalMilliseconds, comment.Style, comment.Margins.Left, comment.Margins.Right, comment.Margins.Vertical, comment.Effect));
        Assert.Equal("a note", comment.GetStrippedText());
        Assert.Equal("Hello, world", again.Events[0].Text);
        Assert.Equal("Sample", again.ScriptInfo["Title"]);
        Assert.Equal("[Fonts]", again.OtherSections[0].Header);
        Assert.Equal(["fontname: x.ttf", "M0000"], again.OtherSections[0].Lines);

        var sign = again.Styles[1];
        // Italic is -1 in the file and reads as true. Border style 3, outline 1.5 and alignment 8
        // come from the Sign line.
        Assert.Equal((30.5, true, 3, 1.5, 8), (sign.FontSize, sign.IsItalic, sign.BorderStyle, sign.BorderThickness, sign.Alignment));
        // &H00102030 is laid out as alpha, blue, green, red, so the last byte 0x30 is red and 0x10
        // is blue.
        Assert.Equal((byte)0x30, sign.OutlineColor.Red);
        Assert.Equal((byte)0x10, sign.OutlineColor.Blue);
        // The semi-transparent shadow colour must be written back with its alpha byte intact.
        Assert.Equal("&H80000000", again.Styles[0].ShadowColor.AsStyleColor());
    }

    [Fact]
    public void TimesParseAndRoundToCentiseconds()
    {
        // 1:02:03.45 is 3,600,000 + 120,000 + 3,000 + 450 ms, and a bare 1.5 is read as seconds.
        Assert.Equal(3_723_450, Time.Parse("1:02:03.45").TotalMilliseconds);
        Assert.Equal(1_500, Time.Parse("1.5").TotalMilliseconds);
        // 1,235 ms is 123.5 centiseconds, which the formatter shows as 124.
        Assert.Equal("0:00:01.24", Time.FromMilliseconds(1_235).ToString());
        Assert.False(Time.TryParse("1:xx:00.00", out _));
    }

    [AvaloniaFact]
    public void PasteOverChangesOnlyTheChosenFieldsAndRemembersThem()
    {
        var (vm, fs) = OpenSample();
        var window = new MainWindow { ViewModel = vm };
        window.Show();
        Ui.Pump();
        var tab = vm.SelectedTab!;
        var events = tab.Workspace.Document.Events;
        // The handler acts as the user: it ticks only the Text field, confirms, and hands the
        // dialog's result back to the paste.
        tab.ShowPasteOverDialog.RegisterHandler(context =>
        {
            context.Input.SelectTextCommand.Execute(null);
            context.Input.ConfirmCommand.Execute().Subscribe(context.SetOutput);
        });

        tab.Workspace.SetSelection(events[0], [events[0]]);
        tab.CopyEventsCommand.Execute(null);
        Ui.Pump();
        tab.Workspace.SetSelection(events[2], [events[2]]);
        tab.PasteOverCommand.Execute(null);
        // Pasting may finish after the command returns, so the dispatcher is pumped until the text
        // changes.
        Ui.PumpUntil(() => events[2].Text != "Third line");

        Assert.Equal("Hello, world", events[2].Text);
        Assert.Equal(("Bob", 6000L), (events[2].Actor, events[2].Start.TotalMilliseconds));
        // A fresh dialog on the same file system starts with only Text ticked, so the last choice
        // was stored there.
        var next = new PasteOverDialogViewModel(null, null, fs);
        Assert.True(next.Text);
        Assert.False(next.Actor || next.StartTime || next.Comment);
    }

    [AvaloniaFact]
    public void AFileChangedByAnotherProgramBringsTheDialog()
    {
        var dir = Directory.CreateTempSubdirectory();
        var path = Path.Combine(dir.FullName, "watched.ass");
        File.WriteAllText(path, Sample);
        var vm = new MainWindowViewModel(new FileSystem());
        var window = new MainWindow { ViewModel = vm };
        window.Show();
        Ui.Pump();
        vm.OpenSubtitle(path);

        vm.SaveSubtitleCommand.Execute(null); // the program's own save is no outside change
        // The wait lets any change notice caused by the program's own save arrive before the test
        // checks that no dialog opened.
        Thread.Sleep(600);
        Ui.Pump();
        Assert.Empty(window.OwnedWindows.OfType<FileModifiedDialog>());

        // A write from outside the program, here a plain File call, must raise the dialog naming
        // this path.
        File.WriteAllText(path, Sample.Replace("Third line", "Changed elsewhere"));
        Ui.PumpUntil(() => window.OwnedWindows.OfType<FileModifiedDialog>().Any());
        var dialog = window.OwnedWindows.OfType<FileModifiedDialog>().FirstOrDefault();

        Assert.NotNull(dialog);
        Assert.Equal(path, dialog.ViewModel!.FileName);
        Ui.PumpUntil(() => dialog.IsLoaded);
        // Ignore leaves the in-memory document as it was, so the edited line on disk is not
        // loaded.
        dialog.ViewModel.IgnoreCommand.Execute().Subscribe();
        Ui.Pump();
        Assert.Equal("Third line", vm.SelectedTab!.Workspace.Document.Events[2].Text);
        dir.Delete(true);
    }
}
