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
    private static readonly FilePickerFileType AssFiles = new("ASS subtitles") { Patterns = ["*.ass"] };
    private static readonly FilePickerFileType ProjectFiles = new("Ameko projects") { Patterns = ["*.aproj"] };

    private SearchDialog? _searchDialog;

    public MainWindow()
    {
        InitializeComponent();

        this.WhenActivated(disposables =>
        {
            if (ViewModel is not { } vm) return;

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
                var message = await Dispatcher.UIThread.InvokeAsync(() =>
                    new FileModifiedDialog { ViewModel = context.Input }
                        .ShowDialog<FileModifiedDialogClosedMessage?>(this));
                context.SetOutput(message);
            }).DisposeWith(disposables);
            vm.ShowKeybindsDialog.RegisterHandler(async context =>
            {
                await new KeybindsDialog { ViewModel = context.Input }.ShowDialog(this);
                context.SetOutput(RxVoid.Default);
            }).DisposeWith(disposables);

            Action apply = () => ApplyKeybinds(vm.Keybinds);
            apply();
            vm.Keybinds.Changed += apply;
            new ActionDisposable(() => vm.Keybinds.Changed -= apply).DisposeWith(disposables);
            vm.OpenProjectDialog.RegisterHandler(async context =>
            {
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

            vm.ShowSelectFolderDialog.RegisterHandler(async context =>
                context.SetOutput(await new SelectFolderDialog { ViewModel = context.Input }.ShowDialog<SelectFolderMessage?>(this))
            ).DisposeWith(disposables);

            vm.ShowInputDialog.RegisterHandler(async context =>
                context.SetOutput(await new InputDialog(context.Input.Title, context.Input.Text).ShowDialog<string?>(this))
            ).DisposeWith(disposables);

            ViewModel?.ShowPackageManager.RegisterHandler(context =>
            {
                new PkgManWindow { DataContext = context.Input }.Show(this);
                context.SetOutput(RxVoid.Default);
            }).DisposeWith(disposables);
            vm.ShowKnpWindow.RegisterHandler(context =>
            {
                new KnpWindow { DataContext = context.Input }.Show(this);
                context.SetOutput(RxVoid.Default);
            }).DisposeWith(disposables);
            vm.ShowPlayground.RegisterHandler(context =>
            {
                new PlaygroundWindow { DataContext = context.Input }.Show(this);
                context.SetOutput(RxVoid.Default);
            }).DisposeWith(disposables);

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
            vm.ShowSelectDialog.RegisterHandler(async context =>
                context.SetOutput(await new SelectDialog { ViewModel = context.Input }.ShowDialog<EmptyMessage?>(this)))
                .DisposeWith(disposables);
            vm.ShowSortDialog.RegisterHandler(async context =>
                context.SetOutput(await new SortDialog { ViewModel = context.Input }.ShowDialog<EmptyMessage?>(this)))
                .DisposeWith(disposables);
            vm.ShowJumpDialog.RegisterHandler(async context =>
                context.SetOutput(await new JumpDialog { ViewModel = context.Input }.ShowDialog<JumpDialogClosedMessage?>(this)))
                .DisposeWith(disposables);
            vm.ShowShiftTimesDialog.RegisterHandler(async context =>
                context.SetOutput(await new ShiftTimesDialog { ViewModel = context.Input }.ShowDialog<EmptyMessage?>(this)))
                .DisposeWith(disposables);

            vm.ShowProjectConfigDialog.RegisterHandler(async context =>
            {
                await new ProjectConfigDialog { ViewModel = context.Input }.ShowDialog(this);
                context.SetOutput(RxVoid.Default);
            }).DisposeWith(disposables);
            vm.ShowConfigDialog.RegisterHandler(async context =>
            {
                await new ConfigDialog { ViewModel = context.Input }.ShowDialog(this);
                context.SetOutput(RxVoid.Default);
            }).DisposeWith(disposables);
            vm.Configuration.WhenAnyValue(c => c.Theme).Subscribe(theme => Application.Current!.RequestedThemeVariant =
                theme switch { Holo.Models.Theme.Light => ThemeVariant.Light, Holo.Models.Theme.Dark => ThemeVariant.Dark, _ => ThemeVariant.Default })
                .DisposeWith(disposables);
            var autosave = new DispatcherTimer();
            autosave.Tick += (_, _) => vm.Autosave();
            vm.Configuration.WhenAnyValue(c => c.AutosaveEnabled, c => c.AutosaveInterval, (on, seconds) => (on, seconds)).Subscribe(a =>
            {
                autosave.Interval = TimeSpan.FromSeconds(Math.Max(1, a.seconds));
                autosave.IsEnabled = a.on;
            }).DisposeWith(disposables);
            new ActionDisposable(autosave.Stop).DisposeWith(disposables);
            vm.ShowProfilerDialog.RegisterHandler(async context =>
            {
                await new ProfilerDialog { ViewModel = context.Input }.ShowDialog(this);
                context.SetOutput(RxVoid.Default);
            }).DisposeWith(disposables);
        });
    }

    /// <summary>
    /// Rebuilds the shortcuts from the registry: global keybinds on the window, grid ones on the
    /// document tabs (so they work while the events grid has the focus).
    /// </summary>
    private void ApplyKeybinds(KeybindRegistrar registrar)
    {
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
