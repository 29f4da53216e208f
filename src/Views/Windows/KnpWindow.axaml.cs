/*
 * Code-behind for an Avalonia window that only loads its markup-defined layout.
 */
using Avalonia.Controls;

namespace Ameko.Views.Windows
{
    public partial class KnpWindow : Window
    {
        public KnpWindow()
        {
            InitializeComponent();
        }
    }
}
