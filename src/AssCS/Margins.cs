namespace AssCS;

/// <summary>
/// Left, right and vertical margins of a style or an event, in pixels.
/// </summary>
public sealed class Margins : BindableBase
{
    private int _left;
    private int _right;
    private int _vertical;

    public Margins(int left, int right, int vertical)
    {
        _left = left;
        _right = right;
        _vertical = vertical;
    }

    public int Left { get => _left; set => SetField(ref _left, value); }
    public int Right { get => _right; set => SetField(ref _right, value); }
    public int Vertical { get => _vertical; set => SetField(ref _vertical, value); }
}
