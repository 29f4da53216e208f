/*
 * Closes the keybinds window when its view model's save command reports success, subscribing only
 * while the window is active.
 */
using System.Diagnostics.CodeAnalysis;
using Ameko.ViewModels.Dialogs;
using ReactiveUI;
using ReactiveUI.Avalonia;
using ReactiveUI.Primitives;

namespace Ameko.Views.Dialogs;

public partial class KeybindsDialog : ReactiveWindow<KeybindsDialogViewModel>
{
    public KeybindsDialog()
    {
        InitializeComponent();

        this.WhenActivated(disposables =>
        {
            if (ViewModel == null) return;

            // A false result leaves the window open; disposal on deactivation ends the
            // subscription.
            ViewModel.SaveCommand.Where(success => success).Subscribe(_ => Close())
                .DisposeWith(disposables);
        });
    }
}
