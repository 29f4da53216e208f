using System.Windows.Input;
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

	public MainWindowViewModel() {
		QuitCommand = ReactiveCommand.CreateFromTask(() => QuitInteraction.Handle(RxVoid.Default));
	}

	#region Commands

	public ICommand QuitCommand { get; }

	#endregion
}
