using System.Globalization;
using System.Text;
using AssCS;

namespace Holo.Models;

/// <summary>What the profiler renders: the whole script, the selected events, or the active line.</summary>
public enum ProfileTarget {
	Everything,
	Selection,
	Line,
}

/// <summary>One event and how long the renderer took to draw it.</summary>
public sealed record EventProfile(Event Event, TimeSpan Elapsed) {
	public string Milliseconds => Elapsed.TotalMilliseconds.ToString("F1", CultureInfo.InvariantCulture);
}

/// <summary>
/// A finished profile: the events rendered at <see cref="Width"/> × <see cref="Height"/>, slowest first,
/// and their total render time.
/// </summary>
public abstract record ProfileResult(IReadOnlyList<EventProfile> Events, int Width, int Height) {
	public TimeSpan Total => TimeSpan.FromTicks(Events.Sum(e => e.Elapsed.Ticks));
	public string TotalMilliseconds => Total.TotalMilliseconds.ToString("F1", CultureInfo.InvariantCulture);

	/// <summary>The result as plain text: the size, one line an event (ms, id, start, text), the total.</summary>
	public string AsText() {
		var w = new StringBuilder($"{Width}x{Height}\n");
		foreach (var e in Events) w.Append($"{e.Milliseconds} ms\t#{e.Event.Id}\t{e.Event.Start.Text}\t{e.Event.Text}\n");
		return w.Append($"Total: {TotalMilliseconds} ms\n").ToString();
	}
}

/// <summary>A profile of every event of the script.</summary>
public sealed record ScriptProfileResult(IReadOnlyList<EventProfile> Events, int Width, int Height) : ProfileResult(Events, Width, Height);

/// <summary>A profile of the selected events.</summary>
public sealed record SelectionProfileResult(IReadOnlyList<EventProfile> Events, int Width, int Height) : ProfileResult(Events, Width, Height);

/// <summary>A profile of the active line.</summary>
public sealed record LineProfileResult(IReadOnlyList<EventProfile> Events, int Width, int Height) : ProfileResult(Events, Width, Height);

/// <summary>A profile taken while the program starts.</summary>
public sealed record StartupProfileResult(IReadOnlyList<EventProfile> Events, int Width, int Height) : ProfileResult(Events, Width, Height);
