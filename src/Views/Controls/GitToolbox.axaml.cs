/*
 * Avalonia user control whose content is defined in its markup.
 */
using Avalonia.Controls;

namespace Ameko.Views.Controls;

public partial class GitToolbox : UserControl {
    public GitToolbox() {
        // Loads the markup layout into this control.
        InitializeComponent();
    }
}
