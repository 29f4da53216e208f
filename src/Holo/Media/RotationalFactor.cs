namespace Holo.Media;

/// <summary>An angle the video can be shown at.</summary>
public sealed class RotationalFactor(int angle) {
	/// <summary>The angles offered, clockwise, the first being none.</summary>
	public static IReadOnlyList<RotationalFactor> Angles { get; } =
		Enumerable.Range(0, 8).Select(i => new RotationalFactor(i * 45)).ToList();

	public int Angle { get; } = angle;
	public string Name => $"{Angle}°";
}
