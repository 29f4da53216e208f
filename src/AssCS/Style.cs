/*
 * Models one style line with change-notifying properties; a new style is white 48-point Arial with
 * alignment 2. FromAss reads a Style line through AssFields by the Format names and falls back to
 * defaults for missing fields or numbers that do not parse. Margins fall back to 0 there, unlike
 * the 20 of a new style. AsAss writes all 23 columns back in the standard order with
 * invariant-culture numbers. Clone round-trips through that text.
 */
using System.Globalization;

namespace AssCS;

/// <summary>
/// A style of the <c>[V4+ Styles]</c> section.
/// </summary>
public sealed class Style : BindableBase
{
    public const string Format =
        "Name, Fontname, Fontsize, PrimaryColour, SecondaryColour, OutlineColour, BackColour, Bold, Italic, Underline, StrikeOut, ScaleX, ScaleY, Spacing, Angle, BorderStyle, Outline, Shadow, Alignment, MarginL, MarginR, MarginV, Encoding";

    private string _name = "Default";
    private string _fontFamily = "Arial";
    private double _fontSize = 48;
    /// <summary>
    /// Alpha 0 is opaque in ASS, so every default colour here is fully visible; the primary one is
    /// white.
    /// </summary>
    private Color _primaryColor = Color.FromRgba(255, 255, 255, 0);
    /// <summary>
    /// Secondary defaults to red, the same as the &amp;H000000FF fallback that FromAss uses.
    /// </summary>
    private Color _secondaryColor = Color.FromRgba(255, 0, 0, 0);
    private Color _outlineColor = Color.FromRgba(0, 0, 0, 0);
    private Color _shadowColor = Color.FromRgba(0, 0, 0, 0);
    private bool _isBold, _isItalic, _isUnderline, _isStrikethrough;
    private double _scaleX = 100, _scaleY = 100, _spacing, _angle;
    private int _borderStyle = 1;
    /// <summary>
    /// These are written as the Outline and Shadow columns of the Style line.
    /// </summary>
    private double _borderThickness = 2, _shadowDistance = 2;
    private int _alignment = 2;
    /// <summary>
    /// A new style has 20 on each margin, but FromAss gives 0 to any margin its line lacks.
    /// </summary>
    private Margins _margins = new(20, 20, 20);
    private int _encoding = 1;

    public string Name { get => _name; set => SetField(ref _name, value); }
    public string FontFamily { get => _fontFamily; set => SetField(ref _fontFamily, value); }
    public double FontSize { get => _fontSize; set => SetField(ref _fontSize, value); }
    public Color PrimaryColor { get => _primaryColor; set => SetField(ref _primaryColor, value); }
    public Color SecondaryColor { get => _secondaryColor; set => SetField(ref _secondaryColor, value); }
    public Color OutlineColor { get => _outlineColor; set => SetField(ref _outlineColor, value); }
    public Color ShadowColor { get => _shadowColor; set => SetField(ref _shadowColor, value); }
    public bool IsBold { get => _isBold; set => SetField(ref _isBold, value); }
    public bool IsItalic { get => _isItalic; set => SetField(ref _isItalic, value); }
    public bool IsUnderline { get => _isUnderline; set => SetField(ref _isUnderline, value); }
    public bool IsStrikethrough { get => _isStrikethrough; set => SetField(ref _isStrikethrough, value); }
    public double ScaleX { get => _scaleX; set => SetField(ref _scaleX, value); }
    public double ScaleY { get => _scaleY; set => SetField(ref _scaleY, value); }
    public double Spacing { get => _spacing; set => SetField(ref _spacing, value); }
    public double Angle { get => _angle; set => SetField(ref _angle, value); }
    /// <summary>1: outline and shadow; 3: opaque box; 4: a box per line.</summary>
    public int BorderStyle { get => _borderStyle; set => SetField(ref _borderStyle, value); }
    public double BorderThickness { get => _borderThickness; set => SetField(ref _borderThickness, value); }
    public double ShadowDistance { get => _shadowDistance; set => SetField(ref _shadowDistance, value); }
    /// <summary>Numpad alignment, 1 to 9.</summary>
    public int Alignment { get => _alignment; set => SetField(ref _alignment, value); }
    public Margins Margins { get => _margins; set => SetField(ref _margins, value); }
    public int Encoding { get => _encoding; set => SetField(ref _encoding, value); }

    /// <summary>
    /// Reads a <c>Style:</c> line whose fields follow <paramref name="format"/>.
    /// </summary>
    public static Style FromAss(string line, string format = Format)
    {
        // Fields are matched by name from the given format, so a Format line with other columns or
        // another order still reads. Every field is split at commas and trimmed.
        var f = AssFields.Read(line, format, false);
        // Bool columns count any nonzero number as true, so both -1 and 1 read as set. A colour
        // text that fails to parse throws from Color.FromAss.
        return new Style
        {
            Name = f.Get("Name", "Default"),
            FontFamily = f.Get("Fontname", "Arial"),
            FontSize = f.Double("Fontsize", 48),
            PrimaryColor = Color.FromAss(f.Get("PrimaryColour", "&H00FFFFFF")),
            SecondaryColor = Color.FromAss(f.Get("SecondaryColour", "&H000000FF")),
            OutlineColor = Color.FromAss(f.Get("OutlineColour", "&H00000000")),
            ShadowColor = Color.FromAss(f.Get("BackColour", "&H00000000")),
            IsBold = f.Int("Bold", 0) != 0,
            IsItalic = f.Int("Italic", 0) != 0,
            IsUnderline = f.Int("Underline", 0) != 0,
            IsStrikethrough = f.Int("StrikeOut", 0) != 0,
            ScaleX = f.Double("ScaleX", 100),
            ScaleY = f.Double("ScaleY", 100),
            Spacing = f.Double("Spacing", 0),
            Angle = f.Double("Angle", 0),
            BorderStyle = f.Int("BorderStyle", 1),
            BorderThickness = f.Double("Outline", 2),
            ShadowDistance = f.Double("Shadow", 2),
            Alignment = f.Int("Alignment", 2),
            Margins = new Margins(f.Int("MarginL", 0), f.Int("MarginR", 0), f.Int("MarginV", 0)),
            Encoding = f.Int("Encoding", 1),
        };
    }

    /// <summary>The <c>Style:</c> line in the standard format.</summary>
    public string AsAss() => string.Join(',',
        "Style: " + Name, FontFamily, N(FontSize), PrimaryColor, SecondaryColor, OutlineColor, ShadowColor,
        B(IsBold), B(IsItalic), B(IsUnderline), B(IsStrikethrough), N(ScaleX), N(ScaleY), N(Spacing), N(Angle),
        BorderStyle, N(BorderThickness), N(ShadowDistance), Alignment, Margins.Left, Margins.Right,
        Margins.Vertical, Encoding);

    /// <summary>
    /// Writing the line and reading it back gives the copy its own Color and Margins objects.
    /// </summary>
    public Style Clone() => FromAss(AsAss());

    /// <summary>
    /// The invariant culture keeps a decimal point, so 48.5 never becomes 48,5, which would split
    /// into two columns.
    /// </summary>
    private static string N(double value) => value.ToString(CultureInfo.InvariantCulture);
    /// <summary>
    /// True is written as -1, and FromAss reads any nonzero value back as true, so the pair
    /// round-trips.
    /// </summary>
    private static string B(bool value) => value ? "-1" : "0";
}
