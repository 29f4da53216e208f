using System.IO.Abstractions;
using System.Windows.Input;
using Holo.Scripting;
using ReactiveUI;
using ReactiveUI.Primitives;

namespace Ameko.ViewModels.Windows;

/// <summary>
/// The main window's view model: the menu commands.
/// </summary>
public partial class MainWindowViewModel : ReactiveObject {
	/// <summary>
	/// Raised when the user asks to quit; the window closes on it.
	/// </summary>
	public Interaction<RxVoid, RxVoid> QuitInteraction { get; } = new();

	/// <summary>
	/// Raised to show the package manager window for the given view model.
	/// </summary>
	public Interaction<PkgManWindowViewModel, RxVoid> ShowPackageManager { get; } = new();

	public MainWindowViewModel() {
		QuitCommand = ReactiveCommand.CreateFromTask(() => QuitInteraction.Handle(RxVoid.Default));
		PackageManagerCommand = ReactiveCommand.CreateFromTask(async () => {
			var vm = new PkgManWindowViewModel(new PackageManager(new FileSystem()));
			await ShowPackageManager.Handle(vm);
			await vm.RefreshCommand.Execute().ToTask();
		});
	}

	#region Commands

	public ICommand QuitCommand { get; }
	public ICommand PackageManagerCommand { get; }

	#endregion
}
