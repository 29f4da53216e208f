/*
 * Avalonia dialog that closes on Escape or Ctrl/Cmd+W; on activation it focuses the query box and
 * closes whenever the view model's select command emits.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Ameko.ViewModels.Dialogs;
using ReactiveUI;
using ReactiveUI.Avalonia;
using ReactiveUI.Primitives;
using ReactiveUI.Primitives.Disposables;

namespace Ameko.Views.Dialogs;

public partial class SelectDialog : ReactiveWindow<SelectDialogViewModel>
{
    public SelectDialog()
    {
        InitializeComponent();
        KeyDown += OnKeyDown;
        this.WhenActivated(OnActivated);
    }

    private void OnKeyDown(object? sender, KeyEventArgs e)
    {
        // && binds tighter than ||, so Escape alone closes, while W needs Control or Meta.
        if (e.Key == Key.Escape
            || e.Key == Key.W
            && (e.KeyModifiers.HasFlag(KeyModifiers.Control) || e.KeyModifiers.HasFlag(KeyModifiers.Meta)))
            Close();
    }

    private void OnActivated(MultipleDisposable disposables)
    {
        QueryBox.Focus();
        // Skipped when no view model is set; the subscription is disposed on deactivation.
        if (ViewModel is { } viewModel)
            viewModel.SelectCommand.Subscribe(Close).DisposeWith(disposables);
    }
}
