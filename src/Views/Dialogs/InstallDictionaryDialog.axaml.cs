/*
 * Window code-behind that closes itself on Escape or Control/Meta+W, and, while activated,
 * whenever the view model's ignore or download command emits a result.
 */
using System;
using Avalonia.Input;
using Ameko.Messages;
using ReactiveUI;
using ReactiveUI.Avalonia;
using ReactiveUI.Primitives;
using ReactiveUI.Primitives.Disposables;

namespace Ameko.Views.Dialogs;

public partial class InstallDictionaryDialog : ReactiveWindow<ViewModels.Dialogs.InstallDictionaryDialogViewModel>
{
    public InstallDictionaryDialog()
    {
        InitializeComponent();
        KeyDown += InstallDictionaryDialog_OnKeyDown;
        this.WhenActivated(OnViewModelActivated);
    }

    private void InstallDictionaryDialog_OnKeyDown(object? _, KeyEventArgs e)
    {
        switch (e.Key)
        {
            case Key.Escape:
            // W closes only together with Control or Meta; a plain W press falls through
            // untouched.
            case Key.W when e.KeyModifiers.HasFlag(KeyModifiers.Control) || e.KeyModifiers.HasFlag(KeyModifiers.Meta):
                Close();
                break;
        }
    }
    /// <summary>
    /// Both subscriptions are added to the activation's disposables, so they end when the view
    /// deactivates; a null ViewModel adds none.
    /// </summary>
    private void OnViewModelActivated(MultipleDisposable disposables)
    {
        ViewModel?.IgnoreCommand
            .Subscribe<EmptyMessage>(Close)
            .DisposeWith(disposables);
        ViewModel?.DownloadCommand
            .Subscribe<EmptyMessage>(Close)
            .DisposeWith(disposables);
    }
}
