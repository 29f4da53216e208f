using Avalonia.Controls;
using Avalonia.Input;

namespace Ameko.Views.Controls;

/// <summary>A slider that tells when the user starts and stops dragging its thumb.</summary>
public class SeekSlider : Slider
{
    protected override Type StyleKeyOverride => typeof(Slider);

    public event EventHandler<VectorEventArgs>? DragStarted;
    public event EventHandler<VectorEventArgs>? DragEnded;

    protected override void OnThumbDragStarted(VectorEventArgs e)
    {
        base.OnThumbDragStarted(e);
        DragStarted?.Invoke(this, e);
    }

    protected override void OnThumbDragCompleted(VectorEventArgs e)
    {
        base.OnThumbDragCompleted(e);
        DragEnded?.Invoke(this, e);
    }
}
