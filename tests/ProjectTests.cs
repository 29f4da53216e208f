/*
 * Exercises the project tree, saving and reopening a project, reference documents and the git
 * toolbox through MainWindowViewModel and its ProjectProvider. Three of the tests start from
 * TwoDocuments, which opens two files from a mock file system so that the current project holds
 * both. The git tests instead use the real disk inside a temporary folder. Dialogs are answered by
 * handlers registered on the view model's interactions before the commands that raise them run.
 * PumpUntil waits on the headless dispatcher for commands that finish asynchronously, and Tree
 * renders a whole layout as one string for a single assertion.
 */
using System.IO.Abstractions;
using System.IO.Abstractions.TestingHelpers;
using Ameko.ViewModels.Controls;
using Ameko.ViewModels.Windows;
using Avalonia.Headless.XUnit;
using Holo;
using Holo.Models;
using LibGit2Sharp;
using ReactiveUI.Primitives;

namespace Ameko.Tests;

public class ProjectTests
{
    /// <summary>
    /// Both files hold DocumentTests.Sample, but b.ass has "Hello, world" replaced by "Reference
    /// hello", so the reference test can tell the two documents apart by their text.
    /// </summary>
    private static (MainWindowViewModel Vm, MockFileSystem Fs) TwoDocuments()
    {
        var fs = new MockFileSystem();
        fs.AddFile("/p/a.ass", new MockFileData(DocumentTests.Sample));
        fs.AddFile("/p/b.ass", new MockFileData(DocumentTests.Sample.Replace("Hello, world", "Reference hello")));
        var vm = new MainWindowViewModel(fs);
        vm.OpenSubtitle("/p/a.ass");
        vm.OpenSubtitle("/p/b.ass");
        return (vm, fs);
    }

    /// <summary>
    /// Joins items with commas, writing a folder as [name:children] through a recursive call and a
    /// document by its DisplayTitle. For example, a top-level b.ass beside a folder Episodes
    /// holding one renamed document gives "b.ass,[Episodes:Episode 1]". Any item that is not a
    /// DirectoryItem is cast to DocumentItem.
    /// </summary>
    private static string Tree(IEnumerable<ProjectItem> items) => string.Join(",", items.Select(i =>
        i is DirectoryItem d ? $"[{d.DisplayName}:{Tree(d.Children)}]" : ((DocumentItem)i).DisplayTitle));

    [AvaloniaFact]
    public void ProjectSavedAndReopenedKeepsItsTree()
    {
        var (vm, fs) = TwoDocuments();
        var project = vm.ProjectProvider.Current;
        var a = project.FindDocument("/p/a.ass")!;
        // One handler serves both input prompts: the folder prompt, whose text is "New folder",
        // gets "Episodes", and any other prompt, here the rename, gets "Episode 1".
        vm.ShowInputDialog.RegisterHandler(c => c.SetOutput(c.Input.Text == "New folder" ? "Episodes" : "Episode 1"));
        vm.ShowSelectFolderDialog.RegisterHandler(c =>
        {
            // The folder list names folders by path, so the new top-level folder appears as
            // "/Episodes".
            c.Input.SelectedFolder = c.Input.Folders.Single(f => f.Name == "/Episodes");
            c.Input.SelectFolderCommand.Execute().Subscribe(c.SetOutput);
        });
        vm.SaveProjectDialog.RegisterHandler(c => c.SetOutput("/p/show.aproj"));
        vm.OpenProjectDialog.RegisterHandler(c => c.SetOutput("/p/show.aproj"));

        // A parent id of -1 puts the folder at the top level of the tree, as the top-level Outer
        // in the next test also shows.
        vm.CreateDirectoryCommand.Execute(-1);
        // Each command completes through dialog interactions, so the test waits for its visible
        // effect before issuing the next command.
        Ui.PumpUntil(() => project.LoadedItems.OfType<DirectoryItem>().Any());
        vm.MoveProjectItemCommand.Execute(a.Id);
        Ui.PumpUntil(() => !project.LoadedItems.Contains(a));
        vm.RenameDocumentCommand.Execute(a.Id);
        Ui.PumpUntil(() => a.DisplayName != "");
        // b.ass stays at the top, while a.ass, now inside Episodes, shows its new display name
        // rather than its file name.
        Assert.Equal("b.ass,[Episodes:Episode 1]", Tree(project.LoadedItems));
        vm.SaveProjectCommand.Execute(null);
        Ui.PumpUntil(() => fs.File.Exists("/p/show.aproj"));

        // Closing the project also closes its tabs and leaves an empty current project, so the
        // reopened tree can only come from the saved file.
        vm.CloseProjectCommand.Execute(null);
        Assert.Empty(vm.Tabs);
        Assert.Empty(vm.ProjectProvider.Current.LoadedItems);
        vm.OpenProjectCommand.Execute(null);
        Ui.PumpUntil(() => vm.ProjectProvider.Current.LoadedItems.Count > 0);
        var reopened = vm.ProjectProvider.Current;
        Assert.Equal("b.ass,[Episodes:Episode 1]", Tree(reopened.LoadedItems));

        // opening a document of the tree gives its tab; opening it again shows the same tab
        var episode = reopened.AllItems.OfType<DocumentItem>().Single(d => d.DisplayName == "Episode 1");
        vm.OpenDocumentCommand.Execute(episode.Id);
        // Loading the same id a second time reuses the open tab. Exactly one tab exists, and it
        // still points at a.ass despite the new display name.
        vm.TryLoadReferenced(episode.Id);
        Assert.Equal("/p/a.ass", Assert.Single(vm.Tabs).Workspace.SavePath);
        // a subtitle opened while the project is open joins it
        vm.NewCommand.Execute(null);
        // The new subtitle joins the reopened project, raising the count to 4 alongside the three
        // items of its tree.
        Assert.Equal(4, reopened.AllItems.Count());
    }

    [Fact]
    public void RemovingAFolderKeepsItsDocumentsAndAFolderCannotGoInsideItself()
    {
        var (vm, _) = TwoDocuments();
        var project = vm.ProjectProvider.Current;
        var outer = project.AddDirectory(-1, "Outer");
        var inner = project.AddDirectory(outer.Id, "Inner");
        var a = project.FindDocument("/p/a.ass")!;
        Assert.True(project.MoveItem(a.Id, inner.Id));

        // A folder can go neither into its own descendant nor into itself, and MoveItem reports
        // the refusal by returning false.
        Assert.False(project.MoveItem(outer.Id, inner.Id));
        Assert.False(project.MoveItem(outer.Id, outer.Id));
        // Opened for outer, the folder choice excludes outer and the inner folder beneath it,
        // which leaves only the root "/".
        var choices = new Ameko.ViewModels.Dialogs.SelectFolderDialogViewModel(null, null, new MockFileSystem(), project, outer.Id);
        Assert.Equal(["/"], choices.Folders.Select(f => f.Name));

        // Removing a folder lifts its documents into the folder's parent. a.ass moves from Inner
        // up to Outer, then to the top level after b.ass once Outer goes.
        project.RemoveItem(inner.Id);
        Assert.Equal("b.ass,[Outer:a.ass]", Tree(project.LoadedItems));
        project.RemoveItem(outer.Id);
        Assert.Equal("b.ass,a.ass", Tree(project.LoadedItems));
        project.RemoveItem(a.Id);
        Assert.Equal("b.ass", Tree(project.LoadedItems));
    }

    [Fact]
    public void AttachedReferenceShowsTheLinesAtTheSelectedEventsTime()
    {
        var (vm, _) = TwoDocuments();
        var b = vm.ProjectProvider.Current.FindDocument("/p/b.ass")!;
        vm.TryLoadReferenced(vm.ProjectProvider.Current.FindDocument("/p/a.ass")!.Id);
        var tab = vm.SelectedTab!;
        // The reference text follows the tab's selected event. The first check reads the line of
        // b.ass at the time of the event selected on opening, and the second reads the line at the
        // third event's time.
        vm.AttachReferenceDocumentCommand.Execute(b.Uri);
        Assert.Equal("Reference hello", tab.ReferenceText);
        tab.Workspace.SelectedEvent = tab.Workspace.Document.Events[2];
        Assert.Equal("Third line", tab.ReferenceText);
        // Detaching clears the reference text to an empty string rather than null.
        vm.DetachReferenceCommand.Execute(null);
        Assert.Equal("", tab.ReferenceText);
    }

    [Fact]
    public void StageCommitAndPushShowInTheStatusAndTheLog()
    {
        // A temporary folder holds a bare repository as the remote and a working repository with
        // the remote registered as origin. The finally block deletes all of it.
        var root = Directory.CreateTempSubdirectory("ameko-git").FullName;
        try
        {
            var work = Path.Combine(root, "work");
            var remote = Repository.Init(Path.Combine(root, "remote.git"), isBare: true);
            using (var repo = new Repository(Repository.Init(work)))
                repo.Network.Remotes.Add("origin", remote);
            var provider = new ProjectProvider();
            // Saving the project inside the working tree lets the toolbox find the repository, and
            // show.aproj is then its only untracked file.
            provider.Current.Save(new FileSystem(), Path.Combine(work, "show.aproj"));
            var git = new GitToolboxViewModel(provider);
            Assert.True(git.IsInRepo);
            Assert.Equal(["show.aproj"], git.unstaged_files.Select(f => f.Path));

            git.StageFileCommand.Execute(git.unstaged_files[0]);
            Assert.True(git.StagedNonempty);
            // With files staged but no commit message, committing is not yet allowed.
            Assert.False(git.CanCommit);
            git.UnstageFileCommand.Execute(git.staged_files[0]);
            Assert.Empty(git.staged_files);
            git.StageFileCommand.Execute(git.unstaged_files[0]);
            git.Commit_Message = "Add the project";
            Assert.True(git.CanCommit);
            git.AttemptCommit.Execute(null);
            Assert.False(git.HasChanges);
            var commit = Assert.Single(git.UndoSnapshots);
            Assert.Equal("Add the project", commit.Message);
            // After the commit no changes remain and the log holds the one commit as an undo
            // snapshot. The upload button shows because the local branch has a commit that origin
            // lacks.
            Assert.True(commit.SaveStateMade);
            Assert.True(git.ShowUploadButton);

            git.UploadToRemote.Execute(null);
            using var bare = new Repository(remote);
            Assert.Equal("Add the project", bare.Commits.Single().MessageShort);
            // After the push, the bare remote has the commit and the button hides. Fetching from
            // the remote afterwards brings nothing new, so the log still holds one snapshot.
            Assert.False(git.ShowUploadButton);
            git.UpdateFromRemote.Execute(null);
            Assert.Single(git.UndoSnapshots);
        }
        finally { Directory.Delete(root, true); }
    }

    [Fact]
    public void AFolderThatIsNoRepositoryShowsNone()
    {
        var root = Directory.CreateTempSubdirectory("ameko-nogit").FullName;
        try
        {
            // The toolbox is built before any project is saved, then checked again after saving
            // into a folder that is no repository. In neither case does it report a repository, an
            // ownership issue or any snapshots.
            var provider = new ProjectProvider();
            var git = new GitToolboxViewModel(provider);
            Assert.False(git.IsInRepo);
            provider.Current.Save(new FileSystem(), Path.Combine(root, "show.aproj"));
            Assert.False(git.IsInRepo);
            Assert.False(git.PotentialOwnershipIssue);
            Assert.Empty(git.UndoSnapshots);
        }
        finally { Directory.Delete(root, true); }
    }
}
