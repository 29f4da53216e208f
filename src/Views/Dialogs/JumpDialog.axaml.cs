/*
 * Closes the jump window with no result on Escape or Ctrl/Cmd+W. When ConfirmCommand fires, it
 * closes with that command's emitted value as the dialog result.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using ReactiveUI;
using ReactiveUI.Avalonia;
using ReactiveUI.Primitives;
using ReactiveUI.Primitives.Disposables;
using Ameko.ViewModels.Dialogs;
using Ameko.Views.Controls;

namespace Ameko.Views.Dialogs;

public partial class JumpDialog : ReactiveWindow<JumpDialogViewModel>
{
    public JumpDialog()
    {
        InitializeComponent();
        // Handles keys for the whole window, not just the focused field.
        KeyDown += JumpDialog_OnKeyDown;
        this.WhenActivated(OnActivated);
    }

    private void JumpDialog_OnKeyDown(object? sender, KeyEventArgs e)
    {
        switch (e.Key)
        {
            case Key.Escape:
                Close();
                break;
            // Either Control or Meta counts, so this works on each platform's usual modifier.
            case Key.W when e.KeyModifiers.HasFlag(KeyModifiers.Control) ||
                            e.KeyModifiers.HasFlag(KeyModifiers.Meta):
                Close();
                break;
        }
    }

    private void OnActivated(MultipleDisposable disposables)
    {
        if (ViewModel is not { } viewModel)
        {
            return;
        }

        // Subscribe(Close) passes each emitted value to Close as the result returned to
        // ShowDialog.
        viewModel.ConfirmCommand
            .Subscribe(Close)
            .DisposeWith(disposables);
    }
}
