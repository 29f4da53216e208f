namespace AssCS;

/// <summary>
/// The fields of an event, as flags, for choosing which of them to copy.
/// </summary>
[Flags]
public enum EventField
{
    None = 0,
    Comment = 1 << 0,
    Layer = 1 << 1,
    StartTime = 1 << 2,
    EndTime = 1 << 3,
    Style = 1 << 4,
    Actor = 1 << 5,
    MarginLeft = 1 << 6,
    MarginRight = 1 << 7,
    MarginVertical = 1 << 8,
    Effect = 1 << 9,
    Text = 1 << 10,
}
