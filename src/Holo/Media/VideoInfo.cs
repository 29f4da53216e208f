namespace Holo.Media;

/// <summary>
/// Facts of a loaded video: its file, frame count, frame rate (a fraction, as 24000/1001), size in
/// pixels, and the names of its audio tracks in order.
/// </summary>
public sealed record VideoInfo(string Path, int FrameCount, int RateNumerator, int RateDenominator,
	int Width, int Height, IReadOnlyList<string> AudioTracks);

/// <summary>What a rendered frame holds: video and subtitles, the video alone, or the subtitles alone.</summary>
public enum FrameType {
	Full,
	VideoOnly,
	SubtitlesOnly,
}
