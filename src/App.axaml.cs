/*
 * Starts the Avalonia application by loading its XAML, then opens the main window with a fresh
 * view model when it runs under a classic desktop lifetime.
 */
using Ameko.ViewModels.Windows;
using Ameko.Views.Windows;
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;

namespace Ameko;

/// <summary>
/// The application: loads the styles and opens the main window.
/// </summary>
public partial class App : Application
{
    public override void Initialize()
    {
        AvaloniaXamlLoader.Load(this);
    }

    public override void OnFrameworkInitializationCompleted()
    {
        // Other lifetimes, such as single-view ones, get no window here.
        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            desktop.MainWindow = new MainWindow { ViewModel = new MainWindowViewModel() };
        }

        base.OnFrameworkInitializationCompleted();
    }
}
