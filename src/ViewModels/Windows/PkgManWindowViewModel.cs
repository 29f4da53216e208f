/*
 * Wraps a PackageManager for the package manager window. The user's store, installed and
 * repository selections and the add-repository text drive the Can flags, which enable the
 * commands, and the commands call the manager's install, update and repository operations. The Can
 * flags are plain getters, so their change notices come from RaiseCans, which runs whenever one of
 * those inputs, the installed list or the repository list changes.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Input;
using Holo.Scripting;
using Holo.Scripting.Models;
using ReactiveUI;
using ReactiveUI.Primitives;

namespace Ameko.ViewModels.Windows;

/// <summary>
/// The package manager window: the store, the installed packages and the repositories.
/// </summary>
public partial class PkgManWindowViewModel : ReactiveObject {
	public PackageManager PackageManager { get; }
	/// <summary>
	/// Passes the manager's own collection through, so the view sees repositories that the manager
	/// adds or removes without a copy being refreshed here.
	/// </summary>
	public ObservableCollection<Repository> Repositories => PackageManager.Repositories;

	[Reactive] public partial Package? SelectedStorePackage { get; set; }
	[Reactive] public partial Package? SelectedInstalledPackage { get; set; }
	[Reactive] public partial Repository? SelectedRepo { get; set; }
	[Reactive] public partial string AddRepoUrl { get; set; } = string.Empty;

	public bool CanInstall => SelectedStorePackage is not null;
	public bool CanUpdate => SelectedInstalledPackage is { UpdateAvailable: true };
	/// <summary>
	/// Scans every installed package on each read; it is read again only when RaiseCans announces
	/// it.
	/// </summary>
	public bool CanUpdateAll => PackageManager.InstalledPackages.Any(p => p.UpdateAvailable);
	public bool CanUninstall => SelectedInstalledPackage is not null;

	/// <summary>
	/// A repository the user added is selected (the base one and sub-repositories can't be removed).
	/// </summary>
	public bool IsSelected => SelectedRepo is not null && PackageManager.RepositoryUrls.Contains(SelectedRepo.Url);

	public bool CanAddRepo => Uri.TryCreate(AddRepoUrl.Trim(), UriKind.Absolute, out _);

	public PkgManWindowViewModel(PackageManager packageManager) {
		PackageManager = packageManager;

		RefreshCommand = ReactiveCommand.CreateFromTask(PackageManager.RefreshAsync);
		InstallCommand = ReactiveCommand.CreateFromTask(async () => {
			if (SelectedStorePackage is { } package) await PackageManager.InstallAsync(package);
		});
		UpdateCommand = ReactiveCommand.CreateFromTask(async () => {
			if (SelectedInstalledPackage is { } package) await PackageManager.UpdateAsync(package);
		});
		UpdateAllCommand = ReactiveCommand.CreateFromTask(async () => { await PackageManager.UpdateAllAsync(); });
		UninstallCommand = ReactiveCommand.Create(() => {
			if (SelectedInstalledPackage is { } package) PackageManager.Uninstall(package);
		});
		OpenChangelogCommand = ReactiveCommand.Create<Package>(p => Launch(p.ChangelogUrl));
		OpenSourceCommand = ReactiveCommand.Create<Package>(p => Launch(p.SourceUrl));
		AddRepoCommand = ReactiveCommand.CreateFromTask(async () => {
			// The field is cleared only when the manager reports success, so text that failed
			// stays in place to be edited.
			if (await PackageManager.AddRepositoryAsync(AddRepoUrl)) AddRepoUrl = string.Empty;
		});
		RemoveRepoCommand = ReactiveCommand.CreateFromTask(async () => {
			if (SelectedRepo is { } repo) await PackageManager.RemoveRepositoryAsync(repo);
		});

		// The selections and the text are the inputs the Can getters read, and they raise no
		// notices of their own.
		PropertyChanged += (_, e) => {
			if (e.PropertyName is nameof(SelectedStorePackage) or nameof(SelectedInstalledPackage)
				or nameof(SelectedRepo) or nameof(AddRepoUrl))
				RaiseCans();
		};
		// An install or uninstall can change CanUpdateAll; a repository list change can change
		// IsSelected.
		PackageManager.InstalledPackages.CollectionChanged += (_, _) => RaiseCans();
		PackageManager.Repositories.CollectionChanged += (_, _) => RaiseCans();
	}

	private void RaiseCans() {
		// All six names are raised whatever changed, which keeps this list the only place that has
		// to know them.
		foreach (var name in (string[])[nameof(CanInstall), nameof(CanUpdate), nameof(CanUpdateAll),
			         nameof(CanUninstall), nameof(IsSelected), nameof(CanAddRepo)])
			this.RaisePropertyChanged(name);
	}

	/// <summary>
	/// Opens an address with the system's launcher; a system without one gets a trace line.
	/// </summary>
	private static void Launch(string? url) {
		// A package without a changelog or source address makes its button do nothing.
		if (string.IsNullOrEmpty(url)) return;
		try {
			// With UseShellExecute the system's default handler opens the address, instead of it
			// being started as a program.
			Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
		}
		catch (Win32Exception e) {
			Trace.TraceWarning($"No launcher opened {url}: {e.Message}");
		}
	}

	#region Commands

	public ReactiveCommand<RxVoid, RxVoid> RefreshCommand { get; }
	public ReactiveCommand<RxVoid, RxVoid> InstallCommand { get; }
	public ReactiveCommand<RxVoid, RxVoid> UpdateCommand { get; }
	public ReactiveCommand<RxVoid, RxVoid> UpdateAllCommand { get; }
	public ReactiveCommand<RxVoid, RxVoid> UninstallCommand { get; }
	public ICommand OpenChangelogCommand { get; }
	public ICommand OpenSourceCommand { get; }
	public ReactiveCommand<RxVoid, RxVoid> AddRepoCommand { get; }
	public ReactiveCommand<RxVoid, RxVoid> RemoveRepoCommand { get; }

	#endregion
}
