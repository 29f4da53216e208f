/*
 * Closes the dialog on Escape or Ctrl/Cmd+W, or when the view model's confirm command fires, and
 * ties that subscription to the window's activation.
 */
using System.Diagnostics.CodeAnalysis;
using Avalonia.Input;
using Ameko.ViewModels.Dialogs;
using ReactiveUI.Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using ReactiveUI;
using ReactiveUI.Primitives;
using ReactiveUI.Primitives.Disposables;

namespace Ameko.Views.Dialogs;

public partial class ShiftTimesDialog : ReactiveWindow<ShiftTimesDialogViewModel>
{

    [ExcludeFromCodeCoverage]
    public ShiftTimesDialog()
    {
        AvaloniaXamlLoader.Load(this);
        AddHandler(KeyUpEvent, ShiftTimesDialog_KeyUp);
        this.WhenActivated(VmReady);
    }

    private void ShiftTimesDialog_KeyUp(object? sender, KeyEventArgs e)
    {
        // && binds tighter than ||, so Escape closes alone while W needs Control or Meta.
        if (e.Key is Key.Escape || e.Key is Key.W && (e.KeyModifiers.HasFlag(KeyModifiers.Control) || e.KeyModifiers.HasFlag(KeyModifiers.Meta)))
        {
            Close();
        }
    }

    private void VmReady(MultipleDisposable disposables)
    {
        // Without a view model, confirming never closes the window.
        if (ViewModel == null)
        {
            return;
        }

        // Each command result goes to Close as the dialog result.
        ViewModel.ConfirmCommand.Subscribe(Close).DisposeWith(disposables);
    }
}
