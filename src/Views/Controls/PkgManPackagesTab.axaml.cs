/*
 * Avalonia user control code-behind; its layout comes from the paired XAML markup.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Ameko.Views.Controls;

public partial class PkgManPackagesTab : UserControl
{
    public PkgManPackagesTab()
    {
        // Loads the XAML-defined child controls into this instance.
        InitializeComponent();
    }

}
