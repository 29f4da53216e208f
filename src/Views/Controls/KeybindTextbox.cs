using Avalonia.Controls;
using Avalonia.Input;

namespace Ameko.Views.Controls;

/// <summary>
/// A text box that records the key combination typed into it, such as "Ctrl+Shift+F",
/// instead of the text.
/// </summary>
public class KeybindTextbox : TextBox
{
    protected override Type StyleKeyOverride => typeof(TextBox);

    protected override void OnKeyDown(KeyEventArgs e)
    {
        e.Handled = true;
        if (e.Key is Key.LeftCtrl or Key.RightCtrl or Key.LeftShift or Key.RightShift or Key.LeftAlt
            or Key.RightAlt or Key.LWin or Key.RWin or Key.None) return;
        Text = new KeyGesture(e.Key, e.KeyModifiers).ToString();
    }

    protected override void OnTextInput(TextInputEventArgs e) => e.Handled = true;
}
