using Ameko.Messages;
using Ameko.ViewModels.Windows;
using Ameko.Views.Dialogs;
using Avalonia.Platform.Storage;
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
        });
    }
}
