/*
 * Runs headless Avalonia tests against a MockFileSystem, which xUnit makes fresh for each test
 * because it creates a new class instance per test. They cover project settings and custom words
 * surviving a save and reopen, the grid's CPS marking, dictionary downloads offered and refused,
 * and global settings such as theme, font size and autosave. Where a real dialog would open, each
 * test registers its own handler on the view model's interaction to play the user's part. Ui.Pump
 * lets the UI settle before the asserts.
 */
using System.IO.Abstractions.TestingHelpers;
using Ameko.I18N;
using Ameko.Messages;
using Ameko.ViewModels.Dialogs;
using Ameko.ViewModels.Windows;
using Ameko.Views.Windows;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Styling;
using Avalonia.VisualTree;
using Holo;
using Holo.Configuration;
using Holo.Models;
using ReactiveUI.Primitives;

namespace Ameko.Tests;

/// <summary>
/// Project configuration, the dictionaries (against stubs/dictionaries served by python) and the configuration dialog.
/// </summary>
public sealed class ConfigurationTests : IDisposable
{
    private readonly MockFileSystem _fs = new();
    /// <summary>
    /// Created only by tests that need dictionaries; Dispose stops it when the test ends.
    /// </summary>
    private StubServer? _server;

    public void Dispose() => _server?.Dispose();

    /// <summary>Serves stubs/dictionaries on a free port and points the configuration at it.</summary>
    private GlobalConfiguration ServeDictionaries()
    {
        // The server is kept in a field so Dispose can shut it down, and its Url becomes the
        // configuration's dictionary address.
        _server = new StubServer(StubServer.StubFolder("dictionaries"));
        return new GlobalConfiguration { DictionaryServerUrl = _server.Url };
    }

    /// <summary>
    /// A marked cell is a Border named CpsCell that has any background at all.
    /// </summary>
    private static int MarkedCpsCells(Window window) =>
        window.GetVisualDescendants().OfType<Border>().Count(b => b.Name == "CpsCell" && b.Background is not null);

    [AvaloniaFact]
    public void ProjectSettingsAndCustomWordsSurviveSaveAndReopenAndTheGridMarksPastTheThreshold()
    {
        // The longer line makes the first event's CPS reach 11, per the comment below.
        _fs.AddFile("/p/a.ass", new MockFileData(DocumentTests.Sample.Replace("Hello, world", "Hello, world, what a long line this is")));
        var vm = new MainWindowViewModel(_fs);
        var window = new MainWindow { ViewModel = vm };
        window.Show();
        Ui.Pump();
        vm.OpenSubtitle("/p/a.ass");
        Ui.Pump();
        Assert.Equal(0, MarkedCpsCells(window)); // 11 CPS is under the configuration's 18

        // Acts as the user would: adds two words, removes "Ameko", and lowers the threshold to 10
        // so the event's 11 CPS crosses it.
        vm.ShowProjectConfigDialog.RegisterHandler(c =>
        {
            foreach (var word in new[] { "Ameko", "Holo" })
            {
                c.Input.CustomWordInput = word;
                c.Input.AddCustomWordCommand.Execute(null);
            }
            c.Input.SelectedCustomWords.Add("Ameko");
            c.Input.RemoveCustomWordsCommand.Execute(null);
            c.Input.Project.CpsWarnThreshold = 10;
            c.SetOutput(RxVoid.Default);
        });
        vm.ProjectConfigCommand.Execute(null);
        Ui.Pump();
        // The new threshold reaches the grid without reopening the document.
        Assert.Equal(1, MarkedCpsCells(window));
        vm.SelectedTab!.Workspace.Document.Events[0].Start.Text = "0:00:00.00"; // as the grid's Start cell sets it: 8 CPS
        Ui.Pump();
        Assert.Equal(0, MarkedCpsCells(window));

        // Save and open pickers are answered with the same path, so the reopen reads back what was
        // saved.
        vm.SaveProjectDialog.RegisterHandler(c => c.SetOutput("/p/p.aproj"));
        vm.SaveProjectCommand.Execute(null);
        vm.CloseProjectCommand.Execute(null);
        // Closing the project resets the current one, so the threshold is null again.
        Assert.Null(vm.ProjectProvider.Current.CpsWarnThreshold);
        vm.OpenProjectDialog.RegisterHandler(c => c.SetOutput("/p/p.aproj"));
        vm.OpenProjectCommand.Execute(null);
        // Opening completes asynchronously, so the test pumps until SavePath is set.
        Ui.PumpUntil(() => vm.ProjectProvider.Current.SavePath is not null);
        Assert.Equal(["Holo"], vm.ProjectProvider.Current.CustomWords);
        Assert.Equal(10, vm.ProjectProvider.Current.CpsWarnThreshold);
        window.Close();
    }

    [AvaloniaFact]
    public void ABlankOrPresentWordIsNotAddedAndSeveralWordsAreRemovedAtOnce()
    {
        var project = new Project();
        var vm = new ProjectConfigDialogViewModel(null, null, _fs, project, new GlobalConfiguration());
        // "  " is blank, and "two " matches "two" once trimmed, so neither is added.
        foreach (var word in new[] { "one", "two", "three", "  ", "two " })
        {
            vm.CustomWordInput = word;
            vm.AddCustomWordCommand.Execute(null);
        }
        Assert.Equal(["one", "two", "three"], project.CustomWords);
        vm.CustomWordInput = " one";
        // " one" counts as present once trimmed; nothing is selected yet, so removing is off too.
        Assert.False(vm.CanAddCustomWord);
        Assert.False(vm.CanRemoveCustomWords);
        vm.SelectedCustomWords.Add("one");
        vm.SelectedCustomWords.Add("three");
        Assert.True(vm.CanRemoveCustomWords);
        vm.RemoveCustomWordsCommand.Execute(null);
        Assert.Equal(["two"], project.CustomWords);
    }

    [AvaloniaFact]
    public async Task AMissingDictionaryDownloadsFromTheServerAndARefusedOneLeavesNothing()
    {
        var config = ServeDictionaries();
        var vm = new ProjectConfigDialogViewModel(null, null, _fs, new Project(), config);
        var offered = new List<InstallDictionaryDialogViewModel>();
        // Records each offer and answers null, as if the dialog had been closed.
        vm.ShowInstallDictionaryDialog.RegisterHandler(c => { offered.Add(c.Input); c.SetOutput(null); });

        // Choosing a culture that is not installed raises an offer with the project header.
        vm.Project.SpellcheckCulture = "fr_FR";
        Assert.Equal(Spellcheck.Spellcheck_Install_ProjectHeader, Assert.Single(offered).Header);
        await offered[0].DownloadCommand.Execute().ToTask();
        Assert.True(Dictionaries.IsInstalled(_fs, "fr_FR"));
        Assert.Contains("événement", _fs.File.ReadAllText(Path.Combine(Dictionaries.Folder, "fr_FR.dic")));

        vm.Project.SpellcheckCulture = "de_DE"; // not on the server
        var refused = offered[1];
        // The failed download throws, puts the 404 in the header, re-enables input and writes no
        // de_DE file.
        await Assert.ThrowsAsync<HttpRequestException>(() => refused.DownloadCommand.Execute().ToTask());
        Assert.Contains("404", refused.Header);
        Assert.True(refused.IsInputEnabled);
        Assert.DoesNotContain(_fs.Directory.EnumerateFiles(Dictionaries.Folder), f => f.Contains("de_DE"));

        vm.Project.SpellcheckCulture = "fr_FR"; // installed: nothing offered
        Assert.Equal(2, offered.Count);

        // The global configuration dialog offers downloads as well, with its own header.
        var config2 = new ConfigDialogViewModel(null, null, _fs, config);
        config2.ShowInstallDictionaryDialog.RegisterHandler(c => { offered.Add(c.Input); c.SetOutput(null); });
        config.SpellcheckCulture = "en_GB";
        Assert.Equal(Spellcheck.Spellcheck_Install_ConfigHeader, offered[2].Header);
    }

    [AvaloniaFact]
    public void ConfigurationSurvivesARestartTheThemeAppliesAtOnceAndAutosaveWritesEditedDocuments()
    {
        _fs.AddFile("/p/a.ass", new MockFileData(DocumentTests.Sample));
        var vm = new MainWindowViewModel(_fs);
        var window = new MainWindow { ViewModel = vm };
        window.Show();
        Ui.Pump();
        vm.ShowConfigDialog.RegisterHandler(c =>
        {
            // Picks the theme by its displayed name and uses its value, as a selection in the
            // dialog would.
            c.Input.Configuration.Theme = c.Input.Themes.Single(t => t.Name == Config.Config_Theme_Dark).Value;
            c.Input.Configuration.GridFontSize = 20;
            c.Input.Configuration.AutosaveEnabled = true;
            c.SetOutput(RxVoid.Default);
        });
        vm.ConfigurationCommand.Execute(null);
        Ui.Pump();
        Assert.Equal(ThemeVariant.Dark, Application.Current!.RequestedThemeVariant);

        // A new view model on the same file system reads the stored configuration, as after a
        // restart.
        var restarted = new MainWindowViewModel(_fs).Configuration;
        Assert.Equal((Theme.Dark, 20.0, true), (restarted.Theme, restarted.GridFontSize, restarted.AutosaveEnabled));

        var tab = vm.OpenSubtitle("/p/a.ass");
        tab.Workspace.Document.Events[0].Text = "Autosaved";
        tab.Workspace.Commit();
        // Called directly rather than waiting on the timer; Commit first marks the document as
        // edited.
        vm.Autosave();
        Assert.Contains("Autosaved", _fs.File.ReadAllText("/p/a.ass"));
        window.Close();
        // Application.Current is shared between tests, so the theme is reset for the next one.
        Application.Current.RequestedThemeVariant = ThemeVariant.Default;
    }
}
