/*
 * A search window that closes on Escape or Ctrl/Cmd+W, and selects all query text and focuses the
 * query box both when the view activates and whenever the window gains focus.
 */
using Avalonia.Controls;
using Avalonia.Input;
using ReactiveUI;
using ReactiveUI.Avalonia;
using Ameko.I18N;
using Ameko.ViewModels.Dialogs;
using ReactiveUI.Primitives;
using ReactiveUI.Primitives.Disposables;

namespace Ameko.Views.Dialogs;

public partial class SearchDialog : ReactiveWindow<SearchDialogViewModel>
{
    public SearchDialog()
    {
        InitializeComponent();
        KeyDown += SearchDialog_KeyDown;
        GotFocus += SearchDialog_GotFocus;
        this.WhenActivated(HandleActivation);
    }

    private void SearchDialog_KeyDown(object? sender, KeyEventArgs e)
    {
        // Because && binds tighter than ||, Escape closes with any modifiers, while W needs
        // Control or Meta.
        if (
            e.Key == Key.Escape
            || e.Key == Key.W
                && (e.KeyModifiers.HasFlag(KeyModifiers.Control) || e.KeyModifiers.HasFlag(KeyModifiers.Meta))
        )
        {
            Close();
        }
    }

    private void SearchDialog_GotFocus(object? sender, FocusChangedEventArgs e)
    {
        // Replacing a null Text with an empty string keeps the Length read below from failing.
        QueryBox.Text ??= string.Empty;
        QueryBox.SelectionStart = 0;
        QueryBox.SelectionEnd = QueryBox.Text.Length;
        QueryBox.Focus();
    }

    /// <summary>
    /// Runs on view activation and repeats the focus handler's select-all, so the query is ready to
    /// overwrite on open.
    /// </summary>
    private void HandleActivation(MultipleDisposable disposables)
    {
        QueryBox.Text ??= string.Empty;
        QueryBox.SelectionStart = 0;
        QueryBox.SelectionEnd = QueryBox.Text.Length;
        QueryBox.Focus();
    }
}
