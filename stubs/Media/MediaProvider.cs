// Stand-in for the native video decoder and ASS subtitle renderer that the media controller calls.
// Video facts come from Debian's ffprobe; frames, with the document's subtitles burned in or alone,
// from Debian's ffmpeg (its subtitles filter renders ASS through libass), as PNG bytes.
using System.Diagnostics;
using System.Globalization;
using System.Text.Json;

namespace Holo.Media;

/// <summary>Decodes a video's facts and frames and renders subtitles on them, through ffprobe and ffmpeg.</summary>
public sealed class MediaProvider {
	private readonly Lock _lock = new();
	private readonly string _subtitlePath = Path.Combine(Path.GetTempPath(), $"ameko-subs-{Guid.NewGuid():N}.ass");
	private string? _subtitleText;
	private double _start; // the indexed video's first frame time: frame times count from it

	/// <summary>Reads the video's facts and counts its frames; null when the file holds no readable video.</summary>
	public VideoInfo? Index(string path, IProgress<double>? progress) {
		var (code, json) = Run("ffprobe", "-v", "error", "-show_entries",
			"stream=codec_type,codec_name,width,height,r_frame_rate:stream_tags=title,language:format=duration", "-of", "json", path);
		if (code != 0) return null;
		var root = JsonDocument.Parse(json).RootElement;
		var streams = root.GetProperty("streams").EnumerateArray().ToList();
		var video = streams.FirstOrDefault(s => Str(s, "codec_type") == "video");
		if (video.ValueKind == JsonValueKind.Undefined) return null;
		var rate = Str(video, "r_frame_rate")!.Split('/');
		var duration = double.TryParse(root.GetProperty("format").TryGetProperty("duration", out var d) ? d.GetString() : null,
			CultureInfo.InvariantCulture, out var seconds) ? seconds : 0;
		var tracks = streams.Where(s => Str(s, "codec_type") == "audio").Select(s => {
			var tags = s.TryGetProperty("tags", out var t) ? t : default;
			var name = tags.ValueKind == JsonValueKind.Object ? Str(tags, "title") ?? Str(tags, "language") : null;
			return $"{name ?? "und"} ({Str(s, "codec_name")})";
		}).ToList();

		// Indexing: one packet a frame, read in order; the time of each gives the progress.
		var probe = Start("ffprobe", "-v", "error", "-select_streams", "v:0", "-show_entries", "packet=pts_time", "-of", "csv=p=0", path);
		var frames = 0;
		_start = double.MaxValue;
		while (probe.StandardOutput.ReadLine() is { } line) {
			if (line.Trim().Length == 0) continue;
			frames++;
			if (!double.TryParse(line.Trim().TrimEnd(','), CultureInfo.InvariantCulture, out var pts)) continue;
			_start = Math.Min(_start, pts);
			if (duration > 0) progress?.Report(Math.Clamp(pts / duration, 0, 1));
		}
		if (_start == double.MaxValue) _start = 0;
		probe.WaitForExit();
		progress?.Report(1);
		return new VideoInfo(path, frames, int.Parse(rate[0]), int.Parse(rate[1]),
			video.GetProperty("width").GetInt32(), video.GetProperty("height").GetInt32(), tracks);
	}

	/// <summary>
	/// Gives frame <paramref name="frame"/> of the video as a PNG: with <paramref name="subtitles"/> (ASS text)
	/// burned in, the video alone, or the subtitles alone on a transparent ground.
	/// </summary>
	public byte[] RenderFrame(VideoInfo info, int frame, FrameType type, string subtitles) {
		lock (_lock) {
			if (type != FrameType.VideoOnly && subtitles != _subtitleText) {
				File.WriteAllText(_subtitlePath, subtitles);
				_subtitleText = subtitles;
			}
			// Seek half a frame early: the first frame at or after that point is the one asked for. It is
			// then stamped with its time counted from the first frame, the time the subtitles are drawn at.
			var time = (double)frame * info.RateDenominator / info.RateNumerator;
			var seek = Math.Max(0, _start + time - 0.5 * info.RateDenominator / info.RateNumerator);
			List<string> args = ["-v", "error"];
			args.AddRange(type == FrameType.SubtitlesOnly
				? ["-f", "lavfi", "-i", $"color=c=black@0:s={info.Width}x{info.Height}:r=1000,format=rgba"]
				: ["-ss", seek.ToString(CultureInfo.InvariantCulture), "-i", info.Path]);
			var filter = $"setpts=PTS-STARTPTS+{time.ToString(CultureInfo.InvariantCulture)}/TB";
			if (type != FrameType.VideoOnly)
				filter += $",subtitles=filename='{_subtitlePath}'" + (type == FrameType.SubtitlesOnly ? ":alpha=1" : "");
			args.AddRange(["-an", "-frames:v", "1", "-vf", filter, "-f", "image2pipe", "-c:v", "png", "-"]);
			using var ffmpeg = Start("ffmpeg", [.. args]);
			using var png = new MemoryStream();
			ffmpeg.StandardOutput.BaseStream.CopyTo(png);
			ffmpeg.WaitForExit();
			if (ffmpeg.ExitCode != 0 || png.Length == 0)
				throw new InvalidDataException($"ffmpeg could not render frame {frame} of {info.Path}");
			return png.ToArray();
		}
	}

	private static string? Str(JsonElement e, string name) =>
		e.TryGetProperty(name, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null;

	private static (int, string) Run(string tool, params string[] args) {
		using var p = Start(tool, args);
		var text = p.StandardOutput.ReadToEnd();
		p.WaitForExit();
		return (p.ExitCode, text);
	}

	private static Process Start(string tool, params string[] args) {
		var info = new ProcessStartInfo(tool) { RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
		foreach (var a in args) info.ArgumentList.Add(a);
		var p = Process.Start(info)!;
		p.ErrorDataReceived += (_, _) => { };
		p.BeginErrorReadLine();
		return p;
	}
}
