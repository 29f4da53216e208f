using System.Globalization;

namespace AssCS;

/// <summary>
/// The comma-separated fields of a style or event line, by the names of the section's Format line.
/// </summary>
internal sealed class AssFields
{
    private readonly Dictionary<string, string> _values = new(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Splits the part after the line's key. With <paramref name="lastTakesRest"/> the last field
    /// (an event's text) keeps its commas.
    /// </summary>
    public static AssFields Read(string line, string format, bool lastTakesRest)
    {
        var names = format.Split(',', StringSplitOptions.TrimEntries);
        var body = line[(line.IndexOf(':') + 1)..].TrimStart();
        var values = lastTakesRest ? body.Split(',', names.Length) : body.Split(',');
        var fields = new AssFields();
        for (var i = 0; i < names.Length && i < values.Length; i++)
            fields._values[names[i]] = i == names.Length - 1 && lastTakesRest ? values[i] : values[i].Trim();
        return fields;
    }

    public string Get(string name, string fallback) => _values.GetValueOrDefault(name, fallback);

    public int Int(string name, int fallback) =>
        int.TryParse(Get(name, ""), NumberStyles.Integer, CultureInfo.InvariantCulture, out var v) ? v : fallback;

    public double Double(string name, double fallback) =>
        double.TryParse(Get(name, ""), NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : fallback;
}
