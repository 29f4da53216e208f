/*
 * Avalonia user control whose constructor only loads its layout from the paired XAML markup.
 */
using Avalonia.Controls;
namespace Ameko.Views.Controls;

public partial class RepositoryInformation : UserControl {
    public RepositoryInformation() {
        this.InitializeComponent();
    }
}
