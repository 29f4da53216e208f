/*
 * Code-behind for a window that closes when its view model's ignore or save-as command fires, or
 * on Escape or Ctrl/Cmd+W.
 */
using ReactiveUI.Primitives;
using ReactiveUI.Primitives.Disposables;
using Avalonia;
using Avalonia.Input;
using Ameko.Messages;
using Ameko.ViewModels.Dialogs;
using ReactiveUI;
using ReactiveUI.Avalonia;

namespace Ameko.Views.Dialogs
{
	public partial class FileModifiedDialog : ReactiveWindow<FileModifiedDialogViewModel>
	{
		public FileModifiedDialog()
		{
			InitializeComponent();
			KeyDown += OnKeyDown;

			// Subscriptions are disposed on deactivation; without a view model, nothing is wired.
			this.WhenActivated(disposables => {
				ViewModel?.IgnoreCommand.Subscribe(Close).DisposeWith(disposables);
				ViewModel?.SaveAsCommand.Subscribe(Close).DisposeWith(disposables);
			});
		}

		private void OnKeyDown(object? sender, KeyEventArgs e)
		{
			// && binds tighter than ||, so the modifiers only matter for W.
			if (e.Key == Key.Escape ||
			    e.Key == Key.W && (e.KeyModifiers.HasFlag(KeyModifiers.Control) ||
			                       e.KeyModifiers.HasFlag(KeyModifiers.Meta)))
			{
				Close();
			}
		}
	}
}
