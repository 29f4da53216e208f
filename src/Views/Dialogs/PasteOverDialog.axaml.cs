/*
 * Code-behind for a dialog window that closes on Escape or Ctrl/Meta+W, or when its view model's
 * confirm command emits.
 */
using Ameko.Messages;
using Ameko.ViewModels.Dialogs;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using ReactiveUI;
using ReactiveUI.Avalonia;
using ReactiveUI.Primitives;
using ReactiveUI.Primitives.Disposables;

namespace Ameko.Views.Dialogs;

public partial class PasteOverDialog : ReactiveWindow<PasteOverDialogViewModel>
{
    public PasteOverDialog()
    {
        InitializeComponent();
        KeyDown += HandleKeyDown;
        // The confirm subscription is made on each activation and disposed on deactivation.
        this.WhenActivated(HandleActivation);
    }

    private void HandleKeyDown(object? sender, KeyEventArgs e)
    {
        var key = e.Key;

        if (key == Key.Escape ||
            (key == Key.W &&
            (e.KeyModifiers.HasFlag(KeyModifiers.Control) || e.KeyModifiers.HasFlag(KeyModifiers.Meta))))
        {
            this.Close();
        }
    }

    private void HandleActivation(MultipleDisposable disposables)
    {
        // With no view model at activation, nothing subscribes, so confirming won't close the
        // window.
        if (ViewModel is not { } vm)
            return;

        // The method group binds to Close(object?), so each emitted command value becomes the
        // window's dialog result.
        vm.ConfirmCommand
            .Subscribe(this.Close)
            .DisposeWith(disposables);
    }
}
