/*
 * Gives the playground window's editor JavaScript syntax highlighting in the Monokai theme, plus
 * default indentation.
 */
using Avalonia.Controls;
using AvaloniaEdit.Indentation;
using AvaloniaEdit.TextMate;
using TextMateSharp.Grammars;

namespace Ameko.Views.Windows;

public partial class PlaygroundWindow : Window
{
    public PlaygroundWindow()
    {
        // Must run first, because it creates the PlaygroundEditor control used below.
        InitializeComponent();

        var registryOptions = new RegistryOptions(ThemeName.Monokai);
        
        var textmateInstallation = PlaygroundEditor.InstallTextMate(registryOptions);
        
        textmateInstallation.SetGrammar(registryOptions.GetScopeByExtension(".js"));

        PlaygroundEditor.TextArea.IndentationStrategy = new DefaultIndentationStrategy();
    }
}
