using System.Collections.ObjectModel;
using System.Text;
using AssCS;
using ReactiveUI;

namespace Holo;

/// <summary>
/// The document's table of terms (KNP), kept in the subtitle file in a section of its own: one
/// <c>Term:</c> line per entry, its fields separated by commas, each field escaped.
/// </summary>
public class Knp {
	public const string Section = "[KNP]";

	public ObservableCollection<KnpEntry> Entries { get; } = [];

	/// <summary>Raised when an entry is added, removed or edited.</summary>
	public event Action? Changed;

	public Knp() {
		Entries.CollectionChanged += (_, e) => {
			foreach (KnpEntry entry in e.NewItems ?? Array.Empty<KnpEntry>())
				entry.PropertyChanged += (_, _) => Changed?.Invoke();
			Changed?.Invoke();
		};
	}

	/// <summary>The terms kept in <paramref name="document"/>'s KNP section, if it has one.</summary>
	public static Knp Read(Document document) {
		var knp = new Knp();
		foreach (var line in document.OtherSections.FirstOrDefault(s => s.Header == Section).Lines ?? []) {
			if (!line.StartsWith("Term: ")) continue;
			var f = line[6..].Split(',').Select(Unescape).Concat(Enumerable.Repeat("", 7)).ToArray();
			knp.Entries.Add(new KnpEntry {
				Category = f[0], Context = f[1], Original = f[2], Alternate = f[3], Translation = f[4],
				CaseSensitive = f[5] == "1", Notes = f[6],
			});
		}
		return knp;
	}

	/// <summary>Puts the terms into <paramref name="document"/>'s KNP section; drops the section when there are none.</summary>
	public void Write(Document document) {
		document.OtherSections.RemoveAll(s => s.Header == Section);
		if (Entries.Count == 0) return;
		document.OtherSections.Add((Section, Entries.Select(e => "Term: " + string.Join(',',
			new[] { e.Category, e.Context, e.Original, e.Alternate, e.Translation, e.CaseSensitive ? "1" : "0", e.Notes }
				.Select(Escape))).ToList()));
	}

	private static string Escape(string s) =>
		s.Replace("\\", "\\\\").Replace(",", "\\c").Replace("\r", "\\r").Replace("\n", "\\n");

	private static string Unescape(string s) {
		var b = new StringBuilder(s.Length);
		for (var i = 0; i < s.Length; i++) {
			if (s[i] != '\\' || i + 1 == s.Length) { b.Append(s[i]); continue; }
			b.Append(s[++i] switch { 'c' => ',', 'r' => '\r', 'n' => '\n', var c => c });
		}
		return b.ToString();
	}
}

/// <summary>One term of the KNP table.</summary>
public partial class KnpEntry : ReactiveObject {
	[Reactive] public partial string Category { get; set; } = string.Empty;
	[Reactive] public partial string Context { get; set; } = string.Empty;
	[Reactive] public partial string Original { get; set; } = string.Empty;
	[Reactive] public partial string Alternate { get; set; } = string.Empty;
	[Reactive] public partial string Translation { get; set; } = string.Empty;
	[Reactive] public partial bool CaseSensitive { get; set; }
	[Reactive] public partial string Notes { get; set; } = string.Empty;
}
