namespace Holo.Media;

/// <summary>A size the video can be shown at, as a multiple of its own.</summary>
public sealed class ScaleFactor(double multiplier) {
	/// <summary>The sizes offered, smallest first.</summary>
	public static IReadOnlyList<ScaleFactor> Scales { get; } =
		new[] { 0.25, 0.5, 0.75, 1, 1.25, 1.5, 2, 3 }.Select(m => new ScaleFactor(m)).ToList();

	/// <summary>The video's own size.</summary>
	public static ScaleFactor Default => Scales[3];

	public double Multiplier { get; } = multiplier;
	public string Name => $"{Multiplier * 100:0}%";
}
