/*
 * Avalonia user control that only loads its markup layout when constructed.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Holo.Scripting;

namespace Ameko.Views.Controls;

public partial class PkgManRepositoriesTab : UserControl
{
    public PkgManRepositoriesTab()
    {
        InitializeComponent();
    }
}
