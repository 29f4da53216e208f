/*
 * Settings window that closes on Escape or Ctrl/Cmd+W and, while active, opens an
 * install-dictionary dialog whenever its view model requests one.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Ameko.Services;
using Ameko.Messages;
using Ameko.ViewModels.Dialogs;
using ReactiveUI;
using ReactiveUI.Avalonia;
using ReactiveUI.Primitives;
using ReactiveUI.Primitives.Disposables;

namespace Ameko.Views.Dialogs;

public partial class ConfigDialog : ReactiveWindow<ConfigDialogViewModel>
{
    public ConfigDialog()
    {
        InitializeComponent();
        KeyDown += OnKeyDown;
        // The registration is tied to the activation's disposables, so it is removed on
        // deactivation; if ViewModel is null at activation, nothing is registered. Each request
        // builds a new InstallDictionaryDialog whose view model is the request input.
        this.WhenActivated(disposables => ViewModel?.ShowInstallDictionaryDialog
            .RegisterDialog(this, input => new InstallDictionaryDialog { ViewModel = input })
            .DisposeWith(disposables));
    }

    private void OnKeyDown(object? sender, KeyEventArgs e)
    {
        // Close (Escape or Ctrl/Cmd+W)
        if (e.Key == Key.Escape || (e.Key == Key.W && 
            (e.KeyModifiers.HasFlag(KeyModifiers.Control) || e.KeyModifiers.HasFlag(KeyModifiers.Meta))))
        {
            Close();
        }
    }
}
