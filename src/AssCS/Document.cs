using System.Collections.ObjectModel;

namespace AssCS;

/// <summary>
/// A whole .ass subtitle: script info, styles, events, and the sections this library does not
/// know, kept line for line.
/// </summary>
public sealed class Document
{
    private int _nextId = 1;

    /// <summary><c>[Script Info]</c> lines as key and value, in file order.</summary>
    public OrderedDictionary<string, string> ScriptInfo { get; } = new();
    public ObservableCollection<Style> Styles { get; } = [];
    public ObservableCollection<Event> Events { get; } = [];

    /// <summary>Sections other than script info, styles and events: header and raw lines.</summary>
    public List<(string Header, List<string> Lines)> OtherSections { get; } = [];

    /// <summary>A new event with an id unique in this document.</summary>
    public Event CreateEvent() => new(_nextId++);

    /// <summary>A new document: one default style and one empty event.</summary>
    public static Document CreateDefault()
    {
        var doc = new Document();
        doc.ScriptInfo["ScriptType"] = "v4.00+";
        doc.ScriptInfo["PlayResX"] = "1920";
        doc.ScriptInfo["PlayResY"] = "1080";
        doc.Styles.Add(new Style());
        doc.Events.Add(doc.CreateEvent());
        return doc;
    }

    public static Document Parse(string text)
    {
        var doc = new Document();
        string? section = null;
        string? format = null;
        List<string>? other = null;
        foreach (var raw in text.Split('\n'))
        {
            var line = raw.TrimEnd('\r');
            if (line.StartsWith('[') && line.TrimEnd().EndsWith(']'))
            {
                section = line.Trim();
                format = null;
                other = null;
                if (section is not ("[Script Info]" or "[V4+ Styles]" or "[V4 Styles]" or "[Events]"))
                    doc.OtherSections.Add((section, other = []));
                continue;
            }
            if (other != null)
            {
                other.Add(line);
                continue;
            }
            if (string.IsNullOrWhiteSpace(line) || line.StartsWith(';')) continue;
            var colon = line.IndexOf(':');
            if (colon < 0) continue;
            var key = line[..colon].Trim();
            var value = line[(colon + 1)..].Trim();
            switch (section)
            {
                case "[Script Info]":
                    doc.ScriptInfo[key] = value;
                    break;
                case "[V4+ Styles]" or "[V4 Styles]" when key == "Format":
                case "[Events]" when key == "Format":
                    format = value;
                    break;
                case "[V4+ Styles]" or "[V4 Styles]" when key == "Style":
                    doc.Styles.Add(Style.FromAss(line, format ?? Style.Format));
                    break;
                case "[Events]" when key is "Dialogue" or "Comment":
                    doc.Events.Add(Event.FromAss(doc._nextId++, line, format ?? Event.Format));
                    break;
            }
        }
        // Blank lines that only separated sections are not part of them.
        foreach (var (_, lines) in doc.OtherSections)
            while (lines.Count > 0 && string.IsNullOrWhiteSpace(lines[^1])) lines.RemoveAt(lines.Count - 1);
        return doc;
    }

    /// <summary>The whole document as .ass text.</summary>
    public string ToAss()
    {
        var w = new System.Text.StringBuilder();
        w.Append("[Script Info]\n");
        foreach (var (key, value) in ScriptInfo) w.Append($"{key}: {value}\n");
        w.Append("\n[V4+ Styles]\n").Append($"Format: {Style.Format}\n");
        foreach (var style in Styles) w.Append(style.AsAss()).Append('\n');
        w.Append("\n[Events]\n").Append($"Format: {Event.Format}\n");
        foreach (var e in Events) w.Append(e.AsAss()).Append('\n');
        foreach (var (header, lines) in OtherSections)
        {
            w.Append('\n').Append(header).Append('\n');
            foreach (var line in lines) w.Append(line).Append('\n');
        }
        return w.ToString();
    }
}
