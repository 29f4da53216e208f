/*
 * Code-behind for a color dialog window that closes on Escape or Ctrl/Meta+W, or when its view
 * model's select-color command emits, returning that value as the dialog result.
 */
using ReactiveUI.Avalonia;
using ReactiveUI.Primitives.Disposables;
using Avalonia;
using Avalonia.Input;
using Ameko.Messages;
using Ameko.ViewModels.Dialogs;
using ReactiveUI;
using ReactiveUI.Primitives;

namespace Ameko.Views.Dialogs;

public partial class ColorDialog : ReactiveWindow<ColorDialogViewModel>
{
    public ColorDialog()
    {
        InitializeComponent();
        KeyDown += OnKeyDown;
        // Subscriptions made during activation are disposed on deactivation, so the command stops
        // closing the window afterwards.
        this.WhenActivated(HandleActivation);
    }

    private void OnKeyDown(object? sender, KeyEventArgs e)
    {
        if (e.Key == Key.Escape || (e.Key == Key.W && 
                      (e.KeyModifiers.HasFlag(KeyModifiers.Control) || 
                       e.KeyModifiers.HasFlag(KeyModifiers.Meta))))
        {
            Close();
        }
    }

    private void HandleActivation(MultipleDisposable disposables)
    {
        // Without a view model at activation, nothing is subscribed and only the keyboard
        // shortcuts close the window.
        if (ViewModel is null)
        {
            return;
        }

        ViewModel.SelectColorCommand
            .Subscribe(Close)
            .DisposeWith(disposables);
    }
}
