using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;

namespace Ameko.Views.Controls;

/// <summary>
/// A numeric text box (Value, Minimum, Maximum, Increment, FormatString come from
/// <see cref="NumericUpDown"/>; arrow keys and the wheel step it) that takes only digits and a sign
/// as typed input, and a decimal separator when <see cref="AllowDecimal"/> is set.
/// </summary>
public class NumberTextBox : NumericUpDown
{
    public static readonly StyledProperty<bool> AllowDecimalProperty =
        AvaloniaProperty.Register<NumberTextBox, bool>(nameof(AllowDecimal));

    public NumberTextBox()
    {
        ShowButtonSpinner = false;
        AddHandler(TextInputEvent, OnTextInput, RoutingStrategies.Tunnel);
    }

    public bool AllowDecimal
    {
        get => GetValue(AllowDecimalProperty);
        set => SetValue(AllowDecimalProperty, value);
    }

    protected override Type StyleKeyOverride => typeof(NumericUpDown);

    private void OnTextInput(object? sender, TextInputEventArgs e)
    {
        if (e.Text is { } text && !text.All(c => char.IsDigit(c) || c is '-' or '+' || (AllowDecimal && c is '.' or ',')))
            e.Handled = true;
    }
}
