/*
 * Double-tapping a tree item's TextBlock sends that item's Id to the window view model, which
 * tries to load the referenced document.
 */
using Ameko.I18N;
using Ameko.ViewModels.Windows;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Material.Icons;
using ReactiveUI.Avalonia;
using Holo.Models;
namespace Ameko.Views.Controls;

public partial class ProjectExplorer : ReactiveUserControl<MainWindowViewModel>
{
    public ProjectExplorer()
    {
        InitializeComponent();
    }

    private void DocumentTreeItem_OnDoubleTapped(object? sender, TappedEventArgs e)
    {
        // Double-taps from anything other than a TextBlock are ignored.
        if (sender is not TextBlock textBlock)
            return;

        if (textBlock.DataContext == null)
            return;

        // The DataContext must be a DocumentItem for this cast, and nothing happens while no
        // ViewModel is attached.
        ViewModel?.TryLoadReferenced(((DocumentItem)textBlock.DataContext).Id);
    }
}
