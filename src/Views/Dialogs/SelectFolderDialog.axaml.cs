/*
 * Dialog window that closes on Escape, Ctrl+W or Meta+W, and on activation focuses the select
 * button and closes with whatever value the view model's select-folder command emits.
 */
using ReactiveUI;
using ReactiveUI.Avalonia;
using Ameko.Messages;
using ReactiveUI.Primitives;
using ReactiveUI.Primitives.Disposables;
using Ameko.ViewModels.Dialogs;
using Avalonia.Input;
using Ameko.I18N;

namespace Ameko.Views.Dialogs;

public partial class SelectFolderDialog : ReactiveWindow<SelectFolderDialogViewModel> {
    public SelectFolderDialog()
    {
        InitializeComponent();
        KeyDown += OnKeyDown;
        this.WhenActivated(OnActivated);
    }

    private void OnKeyDown(object? sender, KeyEventArgs e)
    {
        switch (e.Key){
        case Key.Escape:
            this.Close();
            break;
        // Meta is checked alongside Control so the shortcut also works with the macOS Command key.
        case Key.W when e.KeyModifiers.HasFlag(KeyModifiers.Control) || e.KeyModifiers.HasFlag(KeyModifiers.Meta):
            this.Close();
            break;
        }
    }
        
    private void OnActivated(MultipleDisposable disposables)
    {
        this.SelectButton.Focus();
        // Without a view model nothing is subscribed; the subscription ends with the activation.
        this.ViewModel?.SelectFolderCommand.Subscribe(this.Close).DisposeWith(disposables);
    }

}
