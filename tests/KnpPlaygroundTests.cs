/*
 * Covers the KNP term list stored in a subtitle file, and the script playground window. Terms are
 * added and removed through the KNP window's view model, saved through the workspace, and read
 * back by opening the file again. The playground tests run scripts both through the window and
 * through the static Run helper, then compare the printed output.
 */
using System.IO.Abstractions.TestingHelpers;
using Ameko.ViewModels.Windows;
using Ameko.Views.Windows;
using AssCS;
using Avalonia.Headless.XUnit;
using Holo;

namespace Ameko.Tests;

public class KnpPlaygroundTests
{
    /// <summary>
    /// Runs the command, then pumps until the main window owns a window of type T. Single fails if
    /// more than one opened.
    /// </summary>
    private static T OpenOwned<T>(MainWindow window, System.Windows.Input.ICommand command) where T : Avalonia.Controls.Window
    {
        command.Execute(null);
        Ui.PumpUntil(() => window.OwnedWindows.OfType<T>().Any());
        return window.OwnedWindows.OfType<T>().Single();
    }

    [AvaloniaFact]
    public void KnpTermsAreSavedInTheSubtitleAndComeBack()
    {
        var (vm, fs) = DocumentTests.OpenSample();
        var window = new MainWindow { ViewModel = vm };
        window.Show();
        Ui.Pump();
        var knp = (KnpWindowViewModel)OpenOwned<KnpWindow>(window, vm.OpenKnpCommand).DataContext!;
        var ws = vm.SelectedTab!.Workspace;
        Assert.Same(ws, knp.Workspace);

        knp.AddTermCommand.Execute(null);
        knp.SelectedEntry!.Original = "Kaze";
        knp.AddTermCommand.Execute(null);
        knp.SelectedEntry!.Original = "Tsuki";
        knp.SelectedEntry.Translation = "Moon";
        Assert.False(ws.IsSaved);
        // Deleting the first term, which has only an original, leaves just Tsuki and Moon to be
        // saved.
        knp.SelectedEntry = ws.Knp.Entries[0];
        knp.DeleteTermCommand.Execute(null);
        vm.SaveSubtitleCommand.Execute(null);

        var back = new MainWindowViewModel(fs).OpenSubtitle("/subs/a.ass").Workspace;
        var entry = Assert.Single(back.Knp.Entries);
        Assert.Equal(("Tsuki", "Moon"), (entry.Original, entry.Translation));
        Assert.Equal(3, back.Document.Events.Count);
        window.Close();
    }

    [Fact]
    public void TermFieldsWithCommasAndLineBreaksSurviveAndTheSectionIsWrittenOnce()
    {
        var fs = new MockFileSystem();
        var ws = new Workspace(Document.Parse(DocumentTests.Sample), 1);
        // Commas, a CRLF pair and a literal backslash-n in field values must be escaped on save
        // and restored exactly.
        ws.Knp.Entries.Add(new KnpEntry { Category = "a,b", Notes = "one, two\r\nthree\\n,", CaseSensitive = true });
        ws.Knp.Entries.Add(new KnpEntry { Original = "\\c" });
        ws.Save(fs, "/k.ass");
        // Saving twice to the same path checks that the term section is replaced, not appended a
        // second time.
        ws.Save(fs, "/k.ass");

        var text = fs.File.ReadAllText("/k.ass");
        Assert.Single(text.Split('\n'), l => l == Knp.Section);
        var back = Workspace.Open(fs, "/k.ass", 2);
        Assert.Equal(2, back.Knp.Entries.Count);
        var (first, second) = (back.Knp.Entries[0], back.Knp.Entries[1]);
        Assert.Equal(("a,b", "one, two\r\nthree\\n,", true), (first.Category, first.Notes, first.CaseSensitive));
        // Fields that were never set read back as empty text and false.
        Assert.Equal(("\\c", "", false), (second.Original, second.Notes, second.CaseSensitive));
        Assert.Equal(["fontname: x.ttf", "M0000"], back.Document.OtherSections.Single(s => s.Header == "[Fonts]").Lines);

        back.Knp.Entries.Clear();
        // With no terms left, the section is dropped from the file.
        back.Save(fs, "/k.ass");
        Assert.DoesNotContain(Knp.Section, fs.File.ReadAllText("/k.ass"));
    }

    [AvaloniaFact]
    public void PlaygroundRunsScriptShowsItsOutputAndResets()
    {
        var vm = new MainWindowViewModel(new MockFileSystem());
        var window = new MainWindow { ViewModel = vm };
        window.Show();
        Ui.Pump();
        var play = (PlaygroundWindowViewModel)OpenOwned<PlaygroundWindow>(window, vm.PlaygroundCommand).DataContext!;

        play.Document.Text = "console.log(1 + 2); [1, 2, 3].map(x => x * 2)";
        play.ExecuteCommand.Execute(null);
        Ui.PumpUntil(() => play.Output != "" && !play.IsRunning);
        // The console.log output comes first. The value of the last expression follows after =>,
        // with the array shown comma-joined.
        Assert.Equal(["3", "=> 2,4,6"], play.Output.TrimEnd().Split(Environment.NewLine));

        play.Document.Text = "let x = ;";
        play.ExecuteCommand.Execute(null);
        Ui.PumpUntil(() => play.Output.Contains("Error") && !play.IsRunning);
        Assert.Contains("line 1", play.Output);

        play.ResetCommand.Execute(null);
        Assert.Empty(play.Document.Text);
        window.Close();
    }

    [Fact]
    public void AScriptThatThrowsKeepsWhatItPrintedAndNamesTheLine()
    {
        var output = PlaygroundWindowViewModel.Run("console.log('a', 1)\nvar n = 2\nthrow new Error('boom ' + n)");
        Assert.Equal(["a 1", "Error (line 3): boom 2"], output.TrimEnd().Split(Environment.NewLine));
        Assert.Contains("=> 6", PlaygroundWindowViewModel.Run("2 * 3"));
    }
}
