/*
 * Checks keybinds through the headless main window. Keys are pressed as real key events, and edits
 * go through the keybinds dialog's view model. Overrides are saved to an in-memory file system, so
 * a second main window on the same one shows whether they persist. The main window opens with no
 * tabs, so the tab count tells whether ameko.file.new, which Ctrl+N runs by default, has fired.
 */
using System.IO.Abstractions.TestingHelpers;
using Ameko.ViewModels.Dialogs;
using Ameko.ViewModels.Windows;
using Ameko.Views.Controls;
using Ameko.Views.Dialogs;
using Ameko.Views.Windows;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.LogicalTree;
using Holo.Configuration;
using ReactiveUI.Primitives;

namespace Ameko.Tests;

public class KeybindsTests
{
    private const RawInputModifiers Ctrl = RawInputModifiers.Control;
    private const RawInputModifiers CtrlShift = RawInputModifiers.Control | RawInputModifiers.Shift;

    private static (MainWindow Window, MainWindowViewModel Vm) Open(MockFileSystem fs)
    {
        var vm = new MainWindowViewModel(fs);
        var window = new MainWindow { ViewModel = vm };
        window.Show();
        Ui.Pump();
        return (window, vm);
    }

    private static void Press(MainWindow window, RawInputModifiers modifiers, PhysicalKey key = PhysicalKey.N)
    {
        // A press and release pair followed by a pump lets the window's key handling run before
        // the caller counts tabs.
        window.KeyPressQwerty(key, modifiers);
        window.KeyReleaseQwerty(key, modifiers);
        Ui.Pump();
    }

    /// <summary>Edits the keybinds through Help ▸ Keybinds and the real dialog view model, then saves.</summary>
    private static void EditAndSave(MainWindowViewModel vm, Action<KeybindsDialogViewModel> edit)
    {
        // Disposing the registration when the method ends keeps this call's handler from lingering
        // into the next edit.
        using var _ = vm.ShowKeybindsDialog.RegisterHandler(c =>
        {
            edit(c.Input);
            c.Input.SaveCommand.Execute().Subscribe(_ => { });
            // The save result is not waited on; SetOutput completes the interaction so that the
            // Keybinds command can return.
            c.SetOutput(RxVoid.Default);
        });
        vm.KeybindsCommand.Execute(null);
        Ui.Pump();
    }

    private static EditableKeybind New(KeybindsDialogViewModel d) =>
        d.Keybinds.Single(k => k.QualifiedName == "ameko.file.new");

    [AvaloniaFact]
    public void SavedOverrideRunsByTheNewKeyNotTheOldAndSurvivesARestart()
    {
        var fs = new MockFileSystem();
        var (window, vm) = Open(fs);
        Press(window, Ctrl);
        Assert.Single(vm.Tabs);

        EditAndSave(vm, d => New(d).OverrideKey = "Ctrl+Shift+N");
        // After the override, the old Ctrl+N no longer opens a tab.
        Press(window, Ctrl);
        Assert.Single(vm.Tabs);
        Press(window, CtrlShift);
        Assert.Equal(2, vm.Tabs.Count);
        window.Close();

        // A new view model on the same file system reads the saved override, so only Ctrl+Shift+N
        // works there.
        var (again, vm2) = Open(fs);
        Press(again, Ctrl);
        Assert.Empty(vm2.Tabs);
        Press(again, CtrlShift);
        Assert.Single(vm2.Tabs);
    }

    [AvaloniaFact]
    public void DialogListsTheCommandsAndItsBoxRecordsTheTypedKey()
    {
        var (_, vm) = Open(new MockFileSystem());
        var dialog = new KeybindsDialog { ViewModel = new KeybindsDialogViewModel(null, null, vm.FileSystem, vm.Keybinds) };
        dialog.Show();
        Ui.Pump();
        var grid = dialog.GetLogicalDescendants().OfType<DataGrid>().Single();
        Assert.Equal(vm.Keybinds.Keybinds.Count, grid.ItemsSource!.Cast<object>().Count());
        Assert.Contains(dialog.ViewModel.Keybinds, k => k is { QualifiedName: "ameko.event.copy", DefaultKey: "Ctrl+C", Context: KeybindContext.Grid });

        var box = new KeybindTextbox();
        var host = new Window { Content = box };
        host.Show();
        box.Focus();
        // Shift is pressed alone first. The box still ends with the full combination from the F
        // press, not a lone modifier.
        host.KeyPressQwerty(PhysicalKey.ShiftLeft, RawInputModifiers.Shift);
        host.KeyPressQwerty(PhysicalKey.F, CtrlShift);
        Ui.Pump();
        Assert.Equal("Ctrl+Shift+F", box.Text);
    }

    [AvaloniaFact]
    public void ClearGoesBackToTheDefaultAndResetRestoresAll()
    {
        var d = new KeybindsDialogViewModel(null, null, new MockFileSystem(), new MainWindowViewModel(new MockFileSystem()).Keybinds);
        var (first, second) = (d.Keybinds[0], d.Keybinds[1]);
        first.OverrideKey = "F5";
        second.OverrideKey = "F6";
        second.Context = KeybindContext.Grid;
        second.IsEnabled = false;

        // Clear drops only this keybind's override and leaves the other one as it was.
        d.ClearCommand.Execute(first);
        Assert.Equal((first.DefaultKey, false), (first.Key, first.IsOverridden));
        Assert.Equal(("F6", true), (second.Key, second.IsOverridden));

        d.DeleteCommand.Execute(first);
        Assert.Equal(EditableKeybind.UnboundFormat, first.Key);

        // Reset returns every keybind to its default key with no override, including the one whose
        // context and enabled flag changed.
        d.ResetCommand.Execute(null);
        Assert.All(d.Keybinds, k => Assert.Equal((k.DefaultKey, false), (k.Key, k.IsOverridden)));
    }

    [AvaloniaFact]
    public void DisabledUnboundOrMovedKeybindDoesNotRun()
    {
        var (window, vm) = Open(new MockFileSystem());
        EditAndSave(vm, d => New(d).IsEnabled = false);
        Press(window, Ctrl);
        Assert.Empty(vm.Tabs);

        // Re-enabling alone is not enough: after Delete the command has no key.
        EditAndSave(vm, d => { New(d).IsEnabled = true; d.DeleteCommand.Execute(New(d)); });
        Press(window, Ctrl);
        Assert.Empty(vm.Tabs);

        // The default key is back but the context is Grid, so Ctrl+N only runs when a DataGrid has
        // focus. NewCommand opens a tab first so that a grid exists.
        EditAndSave(vm, d => { d.ClearCommand.Execute(New(d)); New(d).Context = KeybindContext.Grid; });
        vm.NewCommand.Execute(null);
        Ui.Pump();
        Press(window, Ctrl);
        Assert.Single(vm.Tabs);
        window.GetLogicalDescendants().OfType<DataGrid>().First().Focus();
        Press(window, Ctrl);
        Assert.Equal(2, vm.Tabs.Count);
    }
}
