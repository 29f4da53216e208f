using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;

namespace Ameko.Views.Controls;

/// <summary>
/// A text box for a time in <c>h:mm:ss.cc</c> form. Typed digits overwrite the digits from the caret
/// on, stepping over the separators, so the text stays a whole time while it is typed; other
/// characters are refused. Backspace steps back, Delete does nothing.
/// </summary>
public class TimeTextBox : TextBox
{
    private const string Zero = "0:00:00.00";

    public TimeTextBox()
    {
        AddHandler(TextInputEvent, OnTextInput, RoutingStrategies.Tunnel);
    }

    protected override Type StyleKeyOverride => typeof(TextBox);

    protected override void OnKeyDown(KeyEventArgs e)
    {
        if (e.Key is Key.Back or Key.Delete)
        {
            if (e.Key is Key.Back) CaretIndex = Math.Max(0, Math.Min(SelectionStart, SelectionEnd) - 1);
            e.Handled = true;
            return;
        }
        base.OnKeyDown(e);
    }

    private void OnTextInput(object? sender, TextInputEventArgs e)
    {
        e.Handled = true;
        if (e.Text is not { Length: > 0 } typed || !typed.All(char.IsAsciiDigit)) return;
        var chars = (string.IsNullOrEmpty(Text) ? Zero : Text).ToCharArray();
        var pos = Math.Min(SelectionStart, SelectionEnd);
        foreach (var c in typed)
        {
            while (pos < chars.Length && !char.IsAsciiDigit(chars[pos])) pos++;
            if (pos >= chars.Length) break;
            chars[pos++] = c;
        }
        Text = new string(chars);
        SelectionStart = SelectionEnd = CaretIndex = pos;
    }
}
