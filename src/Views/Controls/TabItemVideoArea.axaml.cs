/*
 * Hosts the shown tab's video frame and seek bar. Dragging the seek bar pauses the tab's media
 * controller, and ending the drag resumes it when it is paused. The mouse wheel over the video
 * steps frames with Shift and zooms with Control. Wire answers the view model's open-video and
 * save-frame pickers, the track dialog and image copies to the clipboard. Through FollowViewModel,
 * each newly shown tab's wiring replaces the last.
 */
using Ameko.Messages;
using Ameko.Views.Dialogs;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Input.Platform;
using Avalonia.Markup.Xaml;
using Avalonia.Media.Imaging;
using Avalonia.Platform.Storage;
using Holo;
using Ameko.ViewModels.Controls;
using ReactiveUI;
using ReactiveUI.Avalonia;
using ReactiveUI.Primitives;
using ReactiveUI.Primitives.Disposables;

namespace Ameko.Views.Controls;

/// <summary>
/// The video area of a tab: the frame with the subtitles, the seek bar and the player's buttons.
/// Serves the view model's file, dialog and clipboard requests.
/// </summary>
public partial class TabItemVideoArea : ReactiveUserControl<TabItemViewModel>
{
    public TabItemVideoArea()
    {
        InitializeComponent();

        // Playback is paused for the whole drag.
        SeekBar.DragStarted += (_, _) => {
            ViewModel?.Workspace.MediaController.Pause();
        };

        SeekBar.DragEnded += (_, _) => {
            // Checks only whether the controller is paused when the drag ends, then resumes it.
            if (ViewModel?.Workspace.MediaController.IsPaused == true)
            {
                ViewModel.Workspace.MediaController.Resume();
            }
        };

        this.FollowViewModel(Wire);
    }

    /// <summary>Serves the requests of <paramref name="vm"/>, the tab shown now; undone when another tab is shown.</summary>
    private MultipleDisposable Wire(TabItemViewModel vm)
    {
        var disposables = new MultipleDisposable();
        // Single-file picker offering the listed video extensions or all files. It answers the
        // first file's local path, or null when cancelled or when there is no local path.
        vm.OpenVideoDialog.RegisterHandler(async context =>
        {
            var files = await TopLevel.GetTopLevel(this)!.StorageProvider.OpenFilePickerAsync(new FilePickerOpenOptions
            {
                AllowMultiple = false,
                FileTypeFilter = [new FilePickerFileType("Video") { Patterns = ["*.mkv", "*.mp4", "*.webm", "*.avi", "*.mov"] }, FilePickerFileTypes.All],
            });
            context.SetOutput(files.Count > 0 ? files[0].TryGetLocalPath() : null);
        }).DisposeWith(disposables);

        vm.SaveFrameDialog.RegisterHandler(async context =>
        {
            var storage = TopLevel.GetTopLevel(this)!.StorageProvider;
            // context.Input is a suggested path. For "/v/shot.png", the picker starts in "/v" with
            // "shot.png" filled in. A bare file name gives an empty folder and no start location.
            var folder = Path.GetDirectoryName(context.Input);
            var file = await storage.SaveFilePickerAsync(new FilePickerSaveOptions
            {
                SuggestedFileName = Path.GetFileName(context.Input),
                SuggestedStartLocation = string.IsNullOrEmpty(folder) ? null : await storage.TryGetFolderFromPathAsync(folder),
                DefaultExtension = "png",
                FileTypeChoices = [FilePickerFileTypes.ImagePng],
            });
            // Null when the picker is cancelled.
            context.SetOutput(file?.TryGetLocalPath());
        }).DisposeWith(disposables);

        vm.ShowSelectTrackDialog.RegisterDialog(this, input => new SelectTrackDialog { ViewModel = input })
            .DisposeWith(disposables);

        vm.CopyImageToClipboard.RegisterHandler(async context =>
        {
            if (TopLevel.GetTopLevel(this)?.Clipboard is { } clipboard)
                await clipboard.SetBitmapAsync(new Bitmap(new MemoryStream(context.Input)));
            context.SetOutput(RxVoid.Default);
        }).DisposeWith(disposables);

        return disposables;
    }

    private void VideoTarget_OnPointerWheelChanged(object sender, PointerWheelEventArgs e)
    {
        if (ViewModel == null) {
            return;
        }

        switch (e.KeyModifiers) {
            case KeyModifiers.Shift: {
                var media = ViewModel.Workspace.MediaController;
                if (!media.IsVideoPlaying)
                    media.SeekTo(media.CurrentFrame - (int) e.Delta.Y);
                // Marked handled even while playing, so Shift+wheel never reaches other handlers.
                e.Handled = true;
                break;
            }

            case KeyModifiers.Control: {
                // Positive Delta.Y zooms in; zero or negative zooms out.
                if (e.Delta.Y > 0) {
                    ViewModel.ZoomInCommand.Execute(null);
                }
                else {
                    ViewModel.ZoomOutCommand.Execute(null);
                }
                e.Handled = true;
                break;
            }
            default: {
                // Any other modifiers, including Shift and Control together, leave the event
                // unhandled so it can bubble on.
                e.Handled = false;
                break;
            }
        }
    }
}
