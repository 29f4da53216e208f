using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Layout;

namespace Ameko.Views.Dialogs;

/// <summary>
/// The plainest input window: a text box and OK; closes with the text, or null when dismissed.
/// </summary>
public class InputDialog : Window {
    public InputDialog(string title, string text)
    {
        Title = title;
        Width = 320;
        SizeToContent = SizeToContent.Height;
        CanResize = false;
        WindowStartupLocation = WindowStartupLocation.CenterOwner;
        var box = new TextBox { Name = "InputBox", Text = text };
        var ok = new Button { Content = I18N.Resources.InputDialog_Button_Ok, IsDefault = true, HorizontalAlignment = HorizontalAlignment.Right };
        ok.Click += (_, _) => Close(box.Text);
        KeyDown += (_, e) => { if (e.Key == Key.Escape) Close(null); };
        Content = new StackPanel { Margin = new(8), Spacing = 8, Children = { box, ok } };
        Opened += (_, _) => { box.Focus(); box.SelectAll(); };
    }
}
