/*
 * Closes the dialog on Escape, Ctrl+W or Meta+W, or when the view model's sort command emits,
 * passing the emitted value as the dialog result.
 */
using Ameko.Messages;
using Ameko.ViewModels.Dialogs;
using ReactiveUI;
using ReactiveUI.Avalonia;
using ReactiveUI.Primitives;
using ReactiveUI.Primitives.Disposables;
using System;

namespace Ameko.Views.Dialogs;

public partial class SortDialog : ReactiveWindow<SortDialogViewModel>
{
    /// <summary>
    /// Initializes a new instance of the <see cref="SortDialog"/> class.
    /// </summary>
    public SortDialog()
    {
        InitializeComponent();
        KeyDown += OnKeyDown;
        // The subscriptions are set up on each activation and released through the disposables
        // when the window deactivates.
        this.WhenActivated(OnSetupReactions);
    }

    private void OnKeyDown(object? sender, Avalonia.Input.KeyEventArgs e)
    {
        if (e.Key == Avalonia.Input.Key.Escape ||
            (e.Key == Avalonia.Input.Key.W && (e.KeyModifiers.HasFlag(Avalonia.Input.KeyModifiers.Control) || e.KeyModifiers.HasFlag(Avalonia.Input.KeyModifiers.Meta))))
        {
            Close();
        }
    }

    private void OnSetupReactions(MultipleDisposable disposables)
    {
        // Without a view model, nothing is subscribed.
        if (ViewModel is not { } viewModel) return;

        // Close receives each emitted value as its dialog result.
        viewModel.SortCommand
           .Subscribe(Close)
           .DisposeWith(disposables);
    }
}
