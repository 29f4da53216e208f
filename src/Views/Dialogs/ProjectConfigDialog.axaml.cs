/*
 * Window for project settings that closes on Escape or Ctrl/Cmd+W and, while active, answers its
 * view model's install-dictionary request by showing an InstallDictionaryDialog built from that
 * request's input.
 */
using Ameko.Messages;
using Ameko.ViewModels.Dialogs;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using ReactiveUI;
using ReactiveUI.Avalonia;
using ReactiveUI.Primitives;
using ReactiveUI.Primitives.Disposables;

namespace Ameko.Views.Dialogs;

public partial class ProjectConfigDialog : ReactiveWindow<ProjectConfigDialogViewModel>
{
	public ProjectConfigDialog()
	{
		InitializeComponent();
		KeyDown += ProjectConfigDialog_KeyDown;
		// The registration is tied to activation, so it is disposed on deactivation; if ViewModel
		// is null when activated, nothing is registered.
		this.WhenActivated(disposables => ViewModel?.ShowInstallDictionaryDialog
			.RegisterDialog(this, input => new InstallDictionaryDialog { ViewModel = input })
			.DisposeWith(disposables));
	}

	private void ProjectConfigDialog_KeyDown(object? sender, KeyEventArgs e)
	{
		switch (e.Key)
		{
			case Key.Escape:
			// Checking Meta as well as Control lets Command+W close the window on macOS.
			case Key.W when (e.KeyModifiers.HasFlag(KeyModifiers.Control) || e.KeyModifiers.HasFlag(KeyModifiers.Meta)):
				Close();
				break;
		}
	}
}
