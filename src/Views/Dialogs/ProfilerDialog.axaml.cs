/*
 * Profiler window whose view model asks, while the window is active, for an export path through a
 * save picker; the handler is removed on deactivation.
 */
using Ameko.ViewModels.Dialogs;
using Avalonia.Platform.Storage;
using ReactiveUI;
using ReactiveUI.Avalonia;
using ReactiveUI.Primitives;
using ReactiveUI.Primitives.Disposables;

namespace Ameko.Views.Dialogs;

/// <summary>The subtitle profiler's window; asks where to export through a save picker.</summary>
public partial class ProfilerDialog : ReactiveWindow<ProfilerDialogViewModel>
{
    public ProfilerDialog()
    {
        InitializeComponent();
        this.WhenActivated(disposables =>
        {
            ViewModel?.SaveProfileDialog.RegisterHandler(async context =>
            {
                var file = await StorageProvider.SaveFilePickerAsync(new FilePickerSaveOptions
                {
                    SuggestedFileName = "profile.txt",
                    DefaultExtension = "txt",
                });
                // Answers the chosen file's local path, or null when the picker is cancelled.
                context.SetOutput(file?.TryGetLocalPath());
            }).DisposeWith(disposables);
        });
    }
}
