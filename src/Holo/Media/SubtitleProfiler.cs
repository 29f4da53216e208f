using System.Diagnostics;
using System.Globalization;
using AssCS;
using Holo.Models;

namespace Holo.Media;

/// <summary>
/// Times how long the subtitle renderer takes to draw each event: every event of the target is
/// rendered alone, at its start, over a blank frame of the given size.
/// </summary>
public static class SubtitleProfiler {
	private static readonly MediaProvider Provider = new();

	/// <summary>The script's resolution (PlayResX × PlayResY), or the renderer's default where one is missing.</summary>
	public static (int Width, int Height) ScriptResolution(Document document) => (
		int.TryParse(document.ScriptInfo.GetValueOrDefault("PlayResX"), CultureInfo.InvariantCulture, out var w) ? w : 384,
		int.TryParse(document.ScriptInfo.GetValueOrDefault("PlayResY"), CultureInfo.InvariantCulture, out var h) ? h : 288);

	/// <summary>Renders the <paramref name="target"/> events of <paramref name="workspace"/> at the given size, reporting progress from 0 to 1.</summary>
	public static ProfileResult Profile(Workspace workspace, ProfileTarget target, int width, int height, IProgress<double>? progress = null) {
		List<Event> events = target switch {
			ProfileTarget.Selection => [.. workspace.SelectedEventCollection],
			ProfileTarget.Line => workspace.SelectedEvent is { } e ? [e] : [],
			_ => [.. workspace.Document.Events],
		};
		var frame = new VideoInfo("", 1, 1000, 1, width, height, []); // one frame a millisecond
		var single = new Document();
		foreach (var (key, value) in workspace.Document.ScriptInfo) single.ScriptInfo[key] = value;
		foreach (var style in workspace.Document.Styles) single.Styles.Add(style);
		var timed = new List<EventProfile>();
		foreach (var e in events) {
			single.Events.Clear();
			single.Events.Add(e);
			var text = single.ToAss();
			var clock = Stopwatch.StartNew();
			Provider.RenderFrame(frame, (int)e.Start.TotalMilliseconds, FrameType.SubtitlesOnly, text);
			timed.Add(new EventProfile(e, clock.Elapsed));
			progress?.Report((double)timed.Count / events.Count);
		}
		progress?.Report(1);
		var sorted = timed.OrderByDescending(p => p.Elapsed).ToList();
		return target switch {
			ProfileTarget.Selection => new SelectionProfileResult(sorted, width, height),
			ProfileTarget.Line => new LineProfileResult(sorted, width, height),
			_ => new ScriptProfileResult(sorted, width, height),
		};
	}
}
