/*
 * Models one event line with change notices for each field, and a characters-per-second count that
 * is announced again whenever the text or either time changes. The constructor and SetTime
 * subscribe to the current Start and End, so editing a time in place also refreshes Cps. FromAss
 * reads a line through AssFields, AsAss writes the fixed column order, and SetFields copies chosen
 * fields from another event.
 */
using System.ComponentModel;
using System.Globalization;
using System.Runtime.CompilerServices;

namespace AssCS;

/// <summary>
/// A line of the <c>[Events]</c> section: a <c>Dialogue:</c> or, when <see cref="IsComment"/>, a <c>Comment:</c>.
/// </summary>
public sealed class Event : BindableBase
{
    public const string Format = "Layer, Start, End, Style, Name, MarginL, MarginR, MarginV, Effect, Text";

    private bool _isComment;
    private int _layer;
    private Time _start = new();
    /// <summary>
    /// A new event lasts five seconds, from 0:00:00.00 to 0:00:05.00.
    /// </summary>
    private Time _end = Time.FromSeconds(5);
    private string _style = "Default";
    private string _actor = string.Empty;
    private Margins _margins = new(0, 0, 0);
    private string _effect = string.Empty;
    private string _text = string.Empty;

    public Event(int id)
    {
        Id = id;
        // The initial times are set through fields and never pass SetTime, so they are subscribed
        // here.
        _start.PropertyChanged += OnTimeChanged;
        _end.PropertyChanged += OnTimeChanged;
    }

    /// <summary>Unique within its document.</summary>
    public int Id { get; }

    public bool IsComment { get => _isComment; set => SetField(ref _isComment, value); }
    public int Layer { get => _layer; set => SetField(ref _layer, value); }
    public Time Start { get => _start; set => SetTime(ref _start, value); }
    public Time End { get => _end; set => SetTime(ref _end, value); }
    public string Style { get => _style; set => SetField(ref _style, value); }
    public string Actor { get => _actor; set => SetField(ref _actor, value); }
    public Margins Margins { get => _margins; set => SetField(ref _margins, value); }
    public string Effect { get => _effect; set => SetField(ref _effect, value); }
    /// <summary>
    /// Cps is announced on every set, even when SetField skipped the Text notice because the value
    /// was unchanged.
    /// </summary>
    public string Text { get => _text; set { SetField(ref _text, value); OnPropertyChanged(nameof(Cps)); } }

    /// <summary>Takes a new time and follows edits to it in place (the grid sets <see cref="Time.Text"/>).</summary>
    private void SetTime(ref Time field, Time value, [CallerMemberName] string? name = null)
    {
        // The old time is unsubscribed first, so it stops raising Cps notices for an event that no
        // longer uses it.
        field.PropertyChanged -= OnTimeChanged;
        value.PropertyChanged += OnTimeChanged;
        field = value;
        OnPropertyChanged(name);
        OnPropertyChanged(nameof(Cps));
    }

    private void OnTimeChanged(object? sender, PropertyChangedEventArgs e) => OnPropertyChanged(nameof(Cps));

    /// <summary>Characters per second, whitespace and punctuation not counted.</summary>
    public int Cps => GetCps(false, false);

    /// <summary>
    /// Characters per second of the text without override tags and line breaks, counting
    /// whitespace and punctuation only when asked.
    /// </summary>
    public int GetCps(bool includeWhitespace, bool includePunctuation)
    {
        // For example, Start 0:00:01.00 and End 0:00:03.50 give 2.5 seconds, and the text "Hi,
        // you!" counts H, i, y, o, u as 5, so 5 / 2.5 = 2. A duration of zero or less returns 0
        // instead of dividing.
        var seconds = (End.TotalMilliseconds - Start.TotalMilliseconds) / 1000.0;
        if (seconds <= 0) return 0;
        // Line break and hard-space codes become spaces first, so their letters are not counted.
        // Whitespace and punctuation are then kept only when asked.
        var chars = GetStrippedText().Replace("\\N", " ").Replace("\\n", " ").Replace("\\h", " ")
            .Count(c => (includeWhitespace || !char.IsWhiteSpace(c)) && (includePunctuation || !char.IsPunctuation(c)));
        return (int)Math.Round(chars / seconds);
    }

    /// <summary>The text without override blocks (<c>{…}</c>).</summary>
    public string GetStrippedText()
    {
        var result = new System.Text.StringBuilder();
        // Depth counts open braces, so text inside nested or unclosed blocks is dropped. A closing
        // brace at depth 0 is kept as text.
        var depth = 0;
        foreach (var c in Text)
        {
            if (c == '{') depth++;
            else if (c == '}' && depth > 0) depth--;
            else if (depth == 0) result.Append(c);
        }
        return result.ToString();
    }

    /// <summary>
    /// Reads a <c>Dialogue:</c> or <c>Comment:</c> line whose fields follow <paramref name="format"/>.
    /// </summary>
    public static Event FromAss(int id, string line, string format = Format)
    {
        // Passing true keeps the commas in the text field, which is last in the format.
        var f = AssFields.Read(line, format, true);
        return new Event(id)
        {
            IsComment = line.StartsWith("Comment", StringComparison.OrdinalIgnoreCase),
            Layer = f.Int("Layer", 0),
            Start = Time.Parse(f.Get("Start", "0:00:00.00")),
            End = Time.Parse(f.Get("End", "0:00:00.00")),
            Style = f.Get("Style", "Default"),
            Actor = f.Get("Name", string.Empty),
            Margins = new Margins(f.Int("MarginL", 0), f.Int("MarginR", 0), f.Int("MarginV", 0)),
            Effect = f.Get("Effect", string.Empty),
            Text = f.Get("Text", string.Empty),
        };
    }

    /// <summary>The line in the standard format.</summary>
    public string AsAss() => string.Create(CultureInfo.InvariantCulture,
        $"{(IsComment ? "Comment" : "Dialogue")}: {Layer},{Start},{End},{Style},{Actor},{Margins.Left},{Margins.Right},{Margins.Vertical},{Effect},{Text}");

    /// <summary>
    /// Copies the chosen <paramref name="fields"/> of <paramref name="source"/> into this event.
    /// </summary>
    public void SetFields(EventField fields, Event source)
    {
        if (fields.HasFlag(EventField.Comment)) IsComment = source.IsComment;
        if (fields.HasFlag(EventField.Layer)) Layer = source.Layer;
        // The times are copied as new instances, so the two events never share a Time that an
        // in-place edit would change for both.
        if (fields.HasFlag(EventField.StartTime)) Start = Time.FromMilliseconds(source.Start.TotalMilliseconds);
        if (fields.HasFlag(EventField.EndTime)) End = Time.FromMilliseconds(source.End.TotalMilliseconds);
        if (fields.HasFlag(EventField.Style)) Style = source.Style;
        if (fields.HasFlag(EventField.Actor)) Actor = source.Actor;
        // Margins are written into this event's own Margins object rather than replacing it.
        if (fields.HasFlag(EventField.MarginLeft)) Margins.Left = source.Margins.Left;
        if (fields.HasFlag(EventField.MarginRight)) Margins.Right = source.Margins.Right;
        if (fields.HasFlag(EventField.MarginVertical)) Margins.Vertical = source.Margins.Vertical;
        if (fields.HasFlag(EventField.Effect)) Effect = source.Effect;
        if (fields.HasFlag(EventField.Text)) Text = source.Text;
    }
}
