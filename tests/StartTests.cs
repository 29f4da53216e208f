/*
 * Checks startup against the headless application: the main window opens with its localized menu,
 * the Quit item closes it, and every resource class returns text for each string property.
 */
using System.Reflection;
using Ameko.ViewModels.Windows;
using Ameko.Views.Windows;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.LogicalTree;

namespace Ameko.Tests;

public class StartTests
{
    [AvaloniaFact]
    public void MainWindowOpensWithItsMenuAndQuitCloses()
    {
        var window = new MainWindow { ViewModel = new MainWindowViewModel() };
        window.Show();
        Ui.Pump();

        var menu = window.GetLogicalDescendants().OfType<Menu>().Single();
        var file = menu.Items.OfType<MenuItem>().First();
        // The header is compared with the resource string rather than a literal, so the check
        // holds for the active culture.
        Assert.Equal(I18N.Resources.Menu_File, file.Header);

        var quit = file.Items.OfType<MenuItem>().Single(i => (string?)i.Header == I18N.Resources.Menu_Quit);
        quit.Command!.Execute(null);
        Ui.Pump();
        Assert.False(window.IsVisible);
    }

    [Fact]
    public void EveryStringClassReturnsTextForEveryProperty()
    {
        var types = typeof(I18N.Resources).Assembly.GetTypes()
            .Where(t => t.Namespace == "Ameko.I18N" && t.GetProperty("ResourceManager") != null)
            .ToList();
        // 19 is the number of classes in Ameko.I18N that expose a ResourceManager property, so
        // adding a resource class changes this count.
        Assert.Equal(19, types.Count);
        foreach (var property in types.SelectMany(t => t.GetProperties(BindingFlags.Public | BindingFlags.Static))
                     .Where(p => p.PropertyType == typeof(string)))
        {
            Assert.False(string.IsNullOrWhiteSpace((string?)property.GetValue(null)), property.Name);
        }
    }
}
