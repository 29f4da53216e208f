/*
 * Holds an ASS colour as four bytes and converts it to and from the ASS text forms. FromAss
 * unpacks a 32-bit number, low byte first, into red, green, blue and alpha.
 */
using System.Globalization;

namespace AssCS;

/// <summary>
/// An ASS colour. ASS writes it as <c>&amp;HAABBGGRR</c>, where alpha 0 is opaque.
/// </summary>
public sealed class Color : IEquatable<Color>
{
    public byte Red { get; init; }
    public byte Green { get; init; }
    public byte Blue { get; init; }
    public byte Alpha { get; init; }

    public static Color FromRgba(byte red, byte green, byte blue, byte alpha) =>
        new() { Red = red, Green = green, Blue = blue, Alpha = alpha };

    /// <summary>Reads <c>&amp;HAABBGGRR</c>, <c>&amp;HBBGGRR&amp;</c> or a decimal number.</summary>
    public static Color FromAss(string text)
    {
        // Dropping a trailing ampersand lets the &HBBGGRR& form parse like the plain hex one.
        var s = text.Trim().TrimEnd('&');
        uint value;
        // Hex after &H is read unsigned. Otherwise a signed decimal is reinterpreted bit for bit,
        // so -1 becomes 0xFFFFFFFF, with all four channels at 255.
        if (s.StartsWith("&H", StringComparison.OrdinalIgnoreCase))
            value = uint.Parse(s[2..], NumberStyles.HexNumber, CultureInfo.InvariantCulture);
        else
            value = unchecked((uint)int.Parse(s, CultureInfo.InvariantCulture));
        // The low byte is red, so &H80112233 gives red 0x33, green 0x22, blue 0x11 and alpha 0x80.
        // A six-digit value leaves alpha at 0.
        return FromRgba((byte)value, (byte)(value >> 8), (byte)(value >> 16), (byte)(value >> 24));
    }

    /// <summary>The style form, <c>&amp;HAABBGGRR</c>.</summary>
    public string AsStyleColor() => $"&H{Alpha:X2}{Blue:X2}{Green:X2}{Red:X2}";

    public override string ToString() => AsStyleColor();
    public bool Equals(Color? other) =>
        other is not null && other.Red == Red && other.Green == Green && other.Blue == Blue && other.Alpha == Alpha;
    public override bool Equals(object? obj) => Equals(obj as Color);
    public override int GetHashCode() => HashCode.Combine(Red, Green, Blue, Alpha);
}
