/*
 * Holds a subtitle time as non-negative milliseconds with change notices, and converts it to and
 * from the ASS h:mm:ss.cc text. Both TotalMilliseconds and the bindable Text raise notices, so a
 * grid that edits Text and an event that watches the time both see the change.
 */
using System.Globalization;

namespace AssCS;

/// <summary>
/// A point in time of a subtitle, in milliseconds. ASS writes it as <c>h:mm:ss.cc</c>.
/// </summary>
public sealed class Time : BindableBase, IEquatable<Time>
{
    private long _totalMilliseconds;

    /// <summary>Milliseconds from zero; never negative.</summary>
    public long TotalMilliseconds
    {
        get => _totalMilliseconds;
        set
        {
            // Negative values clamp to 0. Text is announced too because it derives from this
            // value, and that happens even when the value is unchanged.
            SetField(ref _totalMilliseconds, Math.Max(0, value));
            OnPropertyChanged(nameof(Text));
        }
    }

    /// <summary>The time as ASS text; setting it parses the text.</summary>
    public string Text
    {
        get => ToString();
        set => TotalMilliseconds = Parse(value).TotalMilliseconds;
    }

    public static Time FromMilliseconds(long milliseconds) => new() { TotalMilliseconds = milliseconds };

    public static Time FromSeconds(double seconds) => FromMilliseconds((long)Math.Round(seconds * 1000));

    /// <summary>
    /// Reads <c>h:mm:ss.cc</c> (also <c>mm:ss</c>, <c>ss</c> and one to three fraction digits).
    /// </summary>
    public static Time Parse(string text) =>
        TryParse(text, out var time) ? time : throw new FormatException($"Not a time: {text}");

    public static bool TryParse(string? text, out Time time)
    {
        time = new Time();
        if (string.IsNullOrWhiteSpace(text)) return false;
        var parts = text.Trim().Split(':');
        if (parts.Length > 3) return false;
        long ms = 0;
        for (var i = 0; i < parts.Length - 1; i++)
        {
            if (!long.TryParse(parts[i], NumberStyles.None, CultureInfo.InvariantCulture, out var unit)) return false;
            // Each leading unit is added and then scaled by 60: for 1:02:03.5, the 1 gives 60,
            // then (60 + 2) * 60 = 3720 seconds.
            ms = (ms + unit) * 60;
        }
        var last = parts[^1].Split('.');
        if (last.Length > 2 || !long.TryParse(last[0], NumberStyles.None, CultureInfo.InvariantCulture, out var seconds))
            return false;
        // The seconds are added and the total becomes milliseconds: (3720 + 3) * 1000 = 3723000.
        ms = (ms + seconds) * 1000;
        if (last.Length == 2)
        {
            var fraction = last[1];
            if (fraction.Length is 0 or > 3 || !int.TryParse(fraction, NumberStyles.None, CultureInfo.InvariantCulture, out var f))
                return false;
            // The fraction is scaled by its number of digits, so .5 adds 500, .05 adds 50 and .123
            // adds 123. That makes 1:02:03.5 equal 3723500 ms.
            ms += f * (int)Math.Pow(10, 3 - fraction.Length);
        }
        time.TotalMilliseconds = ms;
        return true;
    }

    /// <summary>ASS form, <c>h:mm:ss.cc</c>, rounded to centiseconds.</summary>
    public override string ToString()
    {
        // Adding 5 before dividing rounds to the nearest centisecond: 1234 ms gives 123 cs and
        // prints 0:00:01.23, while 1235 ms gives 124. The hour field is not wrapped.
        var cs = (TotalMilliseconds + 5) / 10;
        return string.Create(CultureInfo.InvariantCulture,
            $"{cs / 360000}:{cs / 6000 % 60:00}:{cs / 100 % 60:00}.{cs % 100:00}");
    }

    public static Time operator +(Time a, Time b) => FromMilliseconds(a.TotalMilliseconds + b.TotalMilliseconds);

    public bool Equals(Time? other) => other is not null && other.TotalMilliseconds == TotalMilliseconds;
    public override bool Equals(object? obj) => Equals(obj as Time);
    public override int GetHashCode() => TotalMilliseconds.GetHashCode();
}
