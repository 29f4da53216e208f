using System.Reactive.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Markup.Xaml;
using Holo;
using Ameko.ViewModels.Controls;
using ReactiveUI;
using ReactiveUI.Avalonia;
using ReactiveUI.Primitives;
using ReactiveUI.Primitives.Disposables;

namespace Ameko.Views.Controls;

public partial class TabItemVideoArea : ReactiveUserControl<TabItemViewModel>
{
    public TabItemVideoArea()
    {
        InitializeComponent();

        this.WhenActivated(disposables => {
            var vm = ViewModel;
            if (vm == null) return;

            SeekBar.DragStarted += (_, _) => {
                vm.Workspace.MediaController.Pause();
            };

            SeekBar.DragEnded += (_, _) => {
                if (vm.Workspace.MediaController.IsPaused)
                {
                    vm.Workspace.MediaController.Resume();
                }
            };

            new ActionDisposable(() => { }).DisposeWith(disposables);
            return;
        });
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
                e.Handled = true;
                break;
            }

            case KeyModifiers.Control: {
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
                e.Handled = false;
                break;
            }
        }
    }
}
