using System.Collections.ObjectModel;
using System.Windows.Input;
using Ameko.I18N;
using Holo;
using LibGit2Sharp;
using ReactiveUI;
using ReactiveUI.Primitives;

namespace Ameko.ViewModels.Controls;

/// <summary>A changed file of the git tab: its path in the repository and its state.</summary>
public record GitFile(string Path, string ToolTip);

/// <summary>A commit of the git tab's log; <see cref="SaveStateMade"/> when this program made it.</summary>
public record GitCommit(string Message, string Date, string ToolTip, bool SaveStateMade);

/// <summary>
/// The project explorer's git tab: the status of the repository holding the project's folder;
/// stage, unstage, commit, pull, push, and the log of recent commits.
/// </summary>
public partial class GitToolboxViewModel : ReactiveObject {
	/// <summary>The notes namespace that marks commits made by this program.</summary>
	private const string NotesRef = "ameko";

	private readonly ProjectProvider _provider;

	/// <summary>The folder of the project file, or null while the project is not saved.</summary>
	public string? Folder => Path.GetDirectoryName(_provider.Current.SavePath);

	[Reactive] public partial bool IsInRepo { get; set; }
	[Reactive] public partial bool PotentialOwnershipIssue { get; set; }
	[Reactive] public partial bool HasChanges { get; set; }
	[Reactive] public partial bool StagedNonempty { get; set; }
	[Reactive] public partial bool HasChangesNotStaged { get; set; }
	[Reactive] public partial bool ShowUploadButton { get; set; }
	[Reactive] public partial string Commit_Message { get; set; } = "";
	[Reactive] public partial string CommitToolTip { get; set; } = "";
	[Reactive] public partial string AmekoCommitLogNotice { get; set; } = "";
	[ObservableAsProperty] public partial bool CanCommit { get; }

	public ObservableCollection<GitFile> staged_files { get; } = [];
	public ObservableCollection<GitFile> unstaged_files { get; } = [];
	public ObservableCollection<GitCommit> UndoSnapshots { get; } = [];

	public GitToolboxViewModel(ProjectProvider provider) {
		_provider = provider;
		_canCommitHelper = this.WhenAnyValue(x => x.StagedNonempty, x => x.Commit_Message, (s, m) => s && !string.IsNullOrWhiteSpace(m))
			.ToProperty(this, x => x.CanCommit);

		RefreshRepo = ReactiveCommand.Create(Refresh);
		StageFileCommand = ReactiveCommand.Create<GitFile>(f => Run(r => Commands.Stage(r, f.Path)));
		UnstageFileCommand = ReactiveCommand.Create<GitFile>(f => Run(r => Commands.Unstage(r, f.Path)));
		AttemptCommit = ReactiveCommand.Create(() => Run(r => {
			var commit = r.Commit(Commit_Message, Me(r), Me(r));
			r.Notes.Add(commit.Id, "Saved with Ameko", Me(r), Me(r), NotesRef);
			Commit_Message = "";
		}));
		UpdateFromRemote = ReactiveCommand.Create(() => Run(r => Commands.Pull(r, Me(r), new PullOptions())));
		UploadToRemote = ReactiveCommand.Create(() => Run(r => {
			var head = r.Head;
			var remote = head.RemoteName is { } name ? r.Network.Remotes[name] : r.Network.Remotes.First();
			r.Network.Push(remote, head.CanonicalName + ":" + (head.UpstreamBranchCanonicalName ?? head.CanonicalName));
			if (head.TrackedBranch is null)
				r.Branches.Update(head, b => b.Remote = remote.Name, b => b.UpstreamBranch = head.CanonicalName);
		}));
		provider.WhenAnyValue(x => x.Current.SavePath).Subscribe(_ => Refresh());
	}

	/// <summary>Who commits: git's configured identity; without one, the git error the notice shows.</summary>
	private static Signature Me(Repository r) =>
		r.Config.BuildSignature(DateTimeOffset.Now) ?? throw new LibGit2SharpException(Git.Git_Error_NoIdentity);

	/// <summary>Runs <paramref name="action"/> on the repository, then shows its new state; a git error shows as the notice.</summary>
	private void Run(Action<Repository> action) {
		string? error = null;
		try {
			using var repo = Open();
			if (repo is not null) action(repo);
		}
		catch (LibGit2SharpException e) { error = e.Message; }
		Refresh();
		if (error is not null) AmekoCommitLogNotice = error;
	}

	private Repository? Open() =>
		Folder is { } f && Repository.Discover(f) is { } root ? new Repository(root) : null;

	/// <summary>Reads the repository's status, remote and log again.</summary>
	public void Refresh() {
		staged_files.Clear();
		unstaged_files.Clear();
		UndoSnapshots.Clear();
		PotentialOwnershipIssue = false;
		AmekoCommitLogNotice = Git.Git_CommitLog_Notice;
		try {
			using var repo = Open();
			IsInRepo = repo is not null;
			if (repo is null) return;
			const FileStatus inIndex = FileStatus.NewInIndex | FileStatus.ModifiedInIndex | FileStatus.DeletedFromIndex | FileStatus.RenamedInIndex | FileStatus.TypeChangeInIndex;
			const FileStatus inWorkdir = FileStatus.NewInWorkdir | FileStatus.ModifiedInWorkdir | FileStatus.DeletedFromWorkdir | FileStatus.RenamedInWorkdir | FileStatus.TypeChangeInWorkdir;
			foreach (var e in repo.RetrieveStatus(new StatusOptions())) {
				if ((e.State & inIndex) != 0) staged_files.Add(new(e.FilePath, (e.State & inIndex).ToString()));
				if ((e.State & inWorkdir) != 0) unstaged_files.Add(new(e.FilePath, (e.State & inWorkdir).ToString()));
			}
			foreach (var c in repo.Commits.Take(50))
				UndoSnapshots.Add(new(c.MessageShort, c.Author.When.ToString("g"), $"{c.Sha[..7]} {c.Author.Name}\n{c.Message}",
					repo.Notes[NotesRef, c.Id] is not null));
			var head = repo.Head;
			ShowUploadButton = repo.Network.Remotes.Any() && head.Tip is not null && (head.TrackedBranch is null || head.TrackingDetails.AheadBy > 0);
		}
		catch (LibGit2SharpException e) {
			IsInRepo = false;
			PotentialOwnershipIssue = e.Message.Contains("owner", StringComparison.OrdinalIgnoreCase);
		}
		finally {
			StagedNonempty = staged_files.Count > 0;
			CommitToolTip = string.Format(Git.Git_Button_Commit_ToolTip, staged_files.Count);
			HasChangesNotStaged = unstaged_files.Count > 0;
			HasChanges = StagedNonempty || HasChangesNotStaged;
		}
	}

	#region Commands

	public ICommand RefreshRepo { get; }
	public ICommand StageFileCommand { get; }
	public ICommand UnstageFileCommand { get; }
	public ICommand AttemptCommit { get; }
	public ICommand UpdateFromRemote { get; }
	public ICommand UploadToRemote { get; }

	#endregion
}
