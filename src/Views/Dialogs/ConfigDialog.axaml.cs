using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Ameko.Services;
using Ameko.ViewModels.Dialogs;

namespace Ameko.Views.Dialogs;

public partial class ConfigDialog : Window
{
    public ConfigDialog()
    {
        InitializeComponent();
        KeyDown += OnKeyDown;
    }

    private void OnKeyDown(object? sender, KeyEventArgs e)
    {
        // Close (Escape or Ctrl/Cmd+W)
        if (e.Key == Key.Escape || (e.Key == Key.W && 
            (e.KeyModifiers.HasFlag(KeyModifiers.Control) || e.KeyModifiers.HasFlag(KeyModifiers.Meta))))
        {
            Close();
        }
    }
}
