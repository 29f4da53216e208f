using Avalonia.Controls;

namespace Ameko.Views.Windows;

/// <summary>
/// The package manager window: the packages tab and the repositories tab.
/// </summary>
public partial class PkgManWindow : Window
{
    public PkgManWindow()
    {
        InitializeComponent();
    }
}
