/*
 * Main window that answers the main view model's interactions while the window is active. File
 * pickers for subtitles and projects answer with local paths or null. Modal dialogs go through the
 * RegisterDialog helpers. Package, playground and similar tool windows open modelessly, and search
 * is kept to a single instance. It also applies the configured theme, runs an autosave timer
 * driven by the configuration, and rebuilds key bindings whenever the keybind registry changes.
 * Everything hooked up here is placed in the activation's disposables and is undone on
 * deactivation.
 */
using Ameko.Messages;
using Ameko.ViewModels.Windows;
using Ameko.Views.Dialogs;
using Avalonia.Input;
using Avalonia.Platform.Storage;
using Holo.Configuration;
using Avalonia;
using Avalonia.Styling;
using Avalonia.Threading;
using ReactiveUI;
using ReactiveUI.Avalonia;
using ReactiveUI.Primitives;
using ReactiveUI.Primitives.Disposables;

namespace Ameko.Views.Windows;

public partial class MainWindow : ReactiveWindow<MainWindowViewModel>
{
    /// <summary>
    /// Shared by the open and save subtitle pickers so both filter on the same pattern.
    /// </summary>
    private static readonly FilePickerFileType AssFiles = new(I18N.Resources.FilePicker_FileType_Subtitles) { Patterns = ["*.ass"] };
    private static readonly FilePickerFileType ProjectFiles = new(I18N.Resources.FilePicker_FileType_Projects) { Patterns = ["*.aproj"] };

    /// <summary>
    /// The open search dialog, or null; it stays open beside the window rather than blocking it.
    /// </summary>
    private SearchDialog? _searchDialog;

    public MainWindow()
    {
        InitializeComponent();

        this.WhenActivated(disposables =>
        {
            if (ViewModel is not { } vm) return;

            // Answers first, then posts Close, so the window closes after this handler has
            // returned rather than inside it.
            vm.QuitInteraction.RegisterHandler(context =>
            {
                context.SetOutput(RxVoid.Default);
                Dispatcher.UIThread.Post(Close);
            }).DisposeWith(disposables);

            vm.OpenSubtitleDialog.RegisterHandler(async context =>
            {
                var files = await StorageProvider.OpenFilePickerAsync(new FilePickerOpenOptions
                {
                    AllowMultiple = false,
                    FileTypeFilter = [AssFiles],
                });
                // Only one file can be chosen; null means cancelled or no local path.
                context.SetOutput(files.Count > 0 ? files[0].TryGetLocalPath() : null);
            }).DisposeWith(disposables);

            vm.SaveSubtitleAsDialog.RegisterHandler(async context =>
            {
                var file = await StorageProvider.SaveFilePickerAsync(new FilePickerSaveOptions
                {
                    SuggestedFileName = context.Input,
                    DefaultExtension = "ass",
                    FileTypeChoices = [AssFiles],
                });
                context.SetOutput(file?.TryGetLocalPath());
            }).DisposeWith(disposables);

            vm.ShowFileModifiedDialog.RegisterHandler(async context =>
            {
                // InvokeAsync runs the dialog on the UI thread whichever thread raised the
                // interaction; the answer is null when the dialog closes without a message.
                var message = await Dispatcher.UIThread.InvokeAsync(() =>
                    new FileModifiedDialog { ViewModel = context.Input }
                        .ShowDialog<FileModifiedDialogClosedMessage?>(this));
                context.SetOutput(message);
            }).DisposeWith(disposables);
            vm.ShowKeybindsDialog.RegisterDialogUntilClosed(this, input => new KeybindsDialog { ViewModel = input })
                .DisposeWith(disposables);

            // One delegate applies the current bindings now and on each Changed event, and the
            // same instance is unhooked on deactivation.
            Action apply = () => ApplyKeybinds(vm.Keybinds);
            apply();
            vm.Keybinds.Changed += apply;
            new ActionDisposable(() => vm.Keybinds.Changed -= apply).DisposeWith(disposables);
            vm.OpenProjectDialog.RegisterHandler(async context =>
            {
                // Unlike the subtitle picker, AllowMultiple is left at its default, but only the
                // first file is answered.
                var files = await StorageProvider.OpenFilePickerAsync(new FilePickerOpenOptions { FileTypeFilter = [ProjectFiles] });
                context.SetOutput(files.Count > 0 ? files[0].TryGetLocalPath() : null);
            }).DisposeWith(disposables);

            vm.SaveProjectDialog.RegisterHandler(async context =>
            {
                var file = await StorageProvider.SaveFilePickerAsync(new FilePickerSaveOptions
                {
                    SuggestedFileName = "project.aproj",
                    DefaultExtension = "aproj",
                    FileTypeChoices = [ProjectFiles],
                });
                context.SetOutput(file?.TryGetLocalPath());
            }).DisposeWith(disposables);

            vm.ShowSelectFolderDialog.RegisterDialog(this, input => new SelectFolderDialog { ViewModel = input })
                .DisposeWith(disposables);
            vm.ShowInputDialog.RegisterDialog(this, input => new InputDialog(input.Title, input.Text))
                .DisposeWith(disposables);

            vm.ShowPackageManager.RegisterWindow(this, input => new PkgManWindow { DataContext = input })
                .DisposeWith(disposables);
            vm.ShowKnpWindow.RegisterWindow(this, input => new KnpWindow { DataContext = input })
                .DisposeWith(disposables);
            vm.ShowPlayground.RegisterWindow(this, input => new PlaygroundWindow { DataContext = input })
                .DisposeWith(disposables);

            // The first request creates and shows the dialog. Closed clears the field so the next
            // request makes a fresh one. Every request brings the dialog forward. An open dialog
            // keeps the view model it was created with, so later inputs are not used.
            vm.ShowSearchDialog.RegisterHandler(context =>
            {
                if (_searchDialog is null)
                {
                    _searchDialog = new SearchDialog { ViewModel = context.Input };
                    _searchDialog.Closed += (_, _) => _searchDialog = null;
                    _searchDialog.Show(this);
                }
                _searchDialog.Activate();
                context.SetOutput(RxVoid.Default);
            }).DisposeWith(disposables);
            vm.ShowSelectDialog.RegisterDialog(this, input => new SelectDialog { ViewModel = input }).DisposeWith(disposables);
            vm.ShowSortDialog.RegisterDialog(this, input => new SortDialog { ViewModel = input }).DisposeWith(disposables);
            vm.ShowJumpDialog.RegisterDialog(this, input => new JumpDialog { ViewModel = input }).DisposeWith(disposables);
            vm.ShowShiftTimesDialog.RegisterDialog(this, input => new ShiftTimesDialog { ViewModel = input })
                .DisposeWith(disposables);

            vm.ShowProjectConfigDialog.RegisterDialogUntilClosed(this, input => new ProjectConfigDialog { ViewModel = input })
                .DisposeWith(disposables);
            vm.ShowConfigDialog.RegisterDialogUntilClosed(this, input => new ConfigDialog { ViewModel = input })
                .DisposeWith(disposables);
            // Light and Dark map to their variants; any other theme maps to Default. The change
            // applies application-wide at once.
            vm.Configuration.WhenAnyValue(c => c.Theme).Subscribe(theme => Application.Current!.RequestedThemeVariant =
                theme switch { Holo.Models.Theme.Light => ThemeVariant.Light, Holo.Models.Theme.Dark => ThemeVariant.Dark, _ => ThemeVariant.Default })
                .DisposeWith(disposables);
            // One timer per activation. Each change to the enabled flag or the interval
            // reconfigures it, and the interval is floored at one second: 0 or -5 gives 1 s, 300
            // gives five minutes. Stop runs on deactivation.
            var autosave = new DispatcherTimer();
            autosave.Tick += (_, _) => vm.Autosave();
            vm.Configuration.WhenAnyValue(c => c.AutosaveEnabled, c => c.AutosaveInterval, (on, seconds) => (on, seconds)).Subscribe(a =>
            {
                autosave.Interval = TimeSpan.FromSeconds(Math.Max(1, a.seconds));
                autosave.IsEnabled = a.on;
            }).DisposeWith(disposables);
            new ActionDisposable(autosave.Stop).DisposeWith(disposables);
            vm.ShowProfilerDialog.RegisterDialogUntilClosed(this, input => new ProfilerDialog { ViewModel = input })
                .DisposeWith(disposables);
        });
    }

    /// <summary>
    /// Rebuilds the shortcuts from the registry: global keybinds on the window, grid ones on the
    /// document tabs (so they work while the events grid has the focus).
    /// </summary>
    private void ApplyKeybinds(KeybindRegistrar registrar)
    {
        // Both lists are emptied first so a rebuild replaces the bindings rather than adding to
        // them. Because of the else-if, a keybind active in Global goes only to the window, even
        // if it is also active in Grid.
        KeyBindings.Clear();
        DocumentTabs.KeyBindings.Clear();
        foreach (var k in registrar.Keybinds)
        {
            if (k.IsActiveIn(KeybindContext.Global))
                KeyBindings.Add(new KeyBinding { Gesture = KeyGesture.Parse(k.Key!), Command = k.Command });
            else if (k.IsActiveIn(KeybindContext.Grid))
                DocumentTabs.KeyBindings.Add(new KeyBinding { Gesture = KeyGesture.Parse(k.Key!), Command = k.Command });
        }
    }
}
