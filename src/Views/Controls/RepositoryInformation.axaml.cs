using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Avalonia.Metadata;
using Ameko.I18N;
namespace Ameko.Views.Controls;

public partial class RepositoryInformation : UserControl {
    public RepositoryInformation() {
        this.InitializeComponent();
    }
}
