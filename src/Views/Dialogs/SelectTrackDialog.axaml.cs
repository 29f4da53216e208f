/*
 * Dialog window that focuses its select button when shown and closes with whatever the view
 * model's select-track command emits, or on Escape or Ctrl/Meta+W.
 */
using System;
using Avalonia.Controls;
using Avalonia.Input;
using Ameko.Messages;
using Ameko.ViewModels.Dialogs;
using ReactiveUI;
using ReactiveUI.Avalonia;
using ReactiveUI.Primitives;
using ReactiveUI.Primitives.Disposables;
using Avalonia;

namespace Ameko.Views.Dialogs;

public partial class SelectTrackDialog : ReactiveWindow<SelectTrackDialogViewModel>
{
    public SelectTrackDialog()
    {
        InitializeComponent();
        KeyUp += SelectTrackDialog_KeyUp;

        // The subscription lives only while the window is active; without a view model, nothing is
        // subscribed.
        this.WhenActivated((MultipleDisposable disposables) =>
        {
            SelectButton.Focus();
            if (ViewModel is not { } viewModel)
                return;

            // Each emitted value becomes the dialog's close result.
            viewModel.SelectTrackCommand
                .Subscribe(Close)
                .DisposeWith(disposables);
        });
    }

    private void SelectTrackDialog_KeyUp(object? sender, KeyEventArgs e)
    {
        var key = e.Key;
        if (key == Key.Escape || (key == Key.W && (e.KeyModifiers.HasFlag(KeyModifiers.Control) || e.KeyModifiers.HasFlag(KeyModifiers.Meta))))
        {
            // Closes without a result, unlike the command path.
            Close();
        }
    }
}
