using System.Diagnostics;
using AssCS;
using ReactiveUI;

namespace Holo.Media;

/// <summary>
/// The video of one document: loading, playing at the video's rate, pausing, seeking, frame ⇄ time,
/// audio track and mute, and the display size from scale and rotation. Frames come rendered with the
/// document's subtitles from <see cref="MediaProvider"/>; changes are raised on the thread that
/// loaded the video (the UI thread in the program).
/// </summary>
public partial class MediaController : ReactiveObject {
	private readonly Document _document;
	private readonly MediaProvider _provider = new();
	private readonly AudioOutput _audio = new();
	private readonly Stopwatch _clock = new();
	private SynchronizationContext? _context;
	private Timer? _timer;
	private int _currentFrame, _playStart, _playEnd, _renderWanted = -1;
	private bool _rendering;
	private VideoInfo? _videoInfo;
	private RotationalFactor _rotation = RotationalFactor.Angles[0];
	private ScaleFactor _scale = ScaleFactor.Default;

	public MediaController(Document document) => _document = document;

	/// <summary>The loaded video's facts; null while none is loaded.</summary>
	public VideoInfo? VideoInfo {
		get => _videoInfo;
		private set {
			this.RaiseAndSetIfChanged(ref _videoInfo, value);
			this.RaisePropertyChanged(nameof(IsVideoLoaded));
			RaiseDisplay();
		}
	}

	public bool IsVideoLoaded => VideoInfo is not null;
	[Reactive] public partial bool IsVideoPlaying { get; private set; }

	/// <summary>True while playing is interrupted by <see cref="Pause"/>, until <see cref="Resume"/> or <see cref="Stop"/>.</summary>
	[Reactive] public partial bool IsPaused { get; private set; }

	/// <summary>While on, making an event active seeks to its start.</summary>
	[Reactive] public partial bool IsAutoSeekEnabled { get; set; } = true;

	/// <summary>The last frame rendered, as a PNG, with the subtitles on it.</summary>
	[Reactive] public partial byte[]? RenderedFrame { get; private set; }

	/// <summary>The loaded audio track's index among the video's audio tracks.</summary>
	public int AudioTrack => _audio.Track;

	public bool IsMuted {
		get => _audio.IsMuted;
		set { _audio.IsMuted = value; this.RaisePropertyChanged(); }
	}

	/// <summary>The frame at the current position; setting it seeks there.</summary>
	public int CurrentFrame {
		get => _currentFrame;
		set => SeekTo(value);
	}

	public Time CurrentTime => TimeFromFrame(_currentFrame);

	public RotationalFactor RotationalFactor {
		get => _rotation;
		set { this.RaiseAndSetIfChanged(ref _rotation, value ?? RotationalFactor.Angles[0]); RaiseDisplay(); }
	}

	public ScaleFactor ScaleFactor {
		get => _scale;
		set { this.RaiseAndSetIfChanged(ref _scale, value ?? ScaleFactor.Default); RaiseDisplay(); }
	}

	/// <summary>Width of the box the scaled and rotated video takes on screen.</summary>
	public int DisplayWidth => DisplaySize(true);

	/// <summary>Height of the box the scaled and rotated video takes on screen.</summary>
	public int DisplayHeight => DisplaySize(false);

	public double DisplayAngle => RotationalFactor.Angle;

	/// <summary>
	/// Indexes the video at <paramref name="path"/> and shows its first frame, loading its first audio
	/// track when <paramref name="loadAudio"/>; false when it holds no readable video.
	/// </summary>
	public async Task<bool> OpenVideoAsync(string path, IProgress<double>? progress = null, bool loadAudio = true) {
		CloseVideo();
		_context = SynchronizationContext.Current;
		var info = await Task.Run(() => _provider.Index(path, progress));
		if (info is null || info.FrameCount == 0) return false;
		VideoInfo = info;
		_audio.Load(loadAudio ? path : null, 0);
		this.RaisePropertyChanged(nameof(AudioTrack));
		SeekTo(0);
		return true;
	}

	/// <summary>Stops and unloads the video.</summary>
	public void CloseVideo() {
		Stop();
		VideoInfo = null;
		RenderedFrame = null;
		_audio.Load(null, 0);
		_currentFrame = 0;
		RaisePosition();
	}

	/// <summary>Loads audio track <paramref name="index"/>; false, changing nothing, when the video has no such track.</summary>
	public bool SetAudioTrack(int index) {
		if (VideoInfo is not { } info || index < 0 || index >= info.AudioTracks.Count) return false;
		_audio.Load(info.Path, index);
		if (IsVideoPlaying) _audio.Play();
		this.RaisePropertyChanged(nameof(AudioTrack));
		return true;
	}

	/// <summary>The time frame <paramref name="frame"/> starts at, rounded up to the millisecond so it maps back to the frame.</summary>
	public Time TimeFromFrame(int frame) {
		if (VideoInfo is not { } v) return Time.FromMilliseconds(0);
		var num = (long)frame * 1000 * v.RateDenominator;
		return Time.FromMilliseconds((num + v.RateNumerator - 1) / v.RateNumerator);
	}

	/// <summary>
	/// The frame shown at <paramref name="time"/>: the last one starting at or before it; with
	/// <paramref name="roundUp"/>, the first starting at or after it (the first to show an event starting then).
	/// </summary>
	public int FrameFromTime(Time time, bool roundUp = false) {
		if (VideoInfo is not { } v) return 0;
		long num = time.TotalMilliseconds * v.RateNumerator, den = 1000L * v.RateDenominator;
		return (int)(roundUp ? (num + den - 1) / den : num / den);
	}

	/// <summary>Makes <paramref name="frame"/>, kept within the video, the current frame and renders it.</summary>
	public void SeekTo(int frame) {
		if (VideoInfo is not { } info) return;
		frame = Math.Clamp(frame, 0, info.FrameCount - 1);
		if (frame == _currentFrame && RenderedFrame is not null) return;
		_currentFrame = frame;
		RaisePosition();
		_renderWanted = frame;
		if (!_rendering) RenderWanted();
	}

	/// <summary>Seeks to the frame <see cref="FrameFromTime"/> gives for <paramref name="time"/>.</summary>
	public void SeekTo(Time time, bool roundUp = false) => SeekTo(FrameFromTime(time, roundUp));

	/// <summary>Plays from the current frame to the end (from the start when at the end).</summary>
	public void Play() {
		if (VideoInfo is not { } info) return;
		var last = info.FrameCount - 1;
		PlayRange(_currentFrame >= last ? 0 : _currentFrame, last);
	}

	/// <summary>Plays the frames an event from <paramref name="start"/> to <paramref name="end"/> shows on.</summary>
	public void PlaySelection(Time start, Time end) {
		var from = FrameFromTime(start, true);
		PlayRange(from, FrameFromTime(end, true) - 1);
	}

	/// <summary>Interrupts playing so <see cref="Resume"/> can go on with it.</summary>
	public void Pause() {
		if (!IsVideoPlaying) return;
		StopPlaying();
		IsPaused = true;
	}

	/// <summary>Goes on playing after <see cref="Pause"/>, from the current frame.</summary>
	public void Resume() {
		if (!IsPaused) return;
		IsPaused = false;
		PlayRange(_currentFrame, _playEnd);
	}

	/// <summary>Stops playing.</summary>
	public void Stop() {
		StopPlaying();
		IsPaused = false;
	}

	/// <summary>Shows the video one scale larger (<paramref name="steps"/> &gt; 0) or smaller.</summary>
	public void Zoom(int steps) {
		var i = ScaleFactor.Scales.ToList().IndexOf(ScaleFactor);
		ScaleFactor = ScaleFactor.Scales[Math.Clamp(i + steps, 0, ScaleFactor.Scales.Count - 1)];
	}

	/// <summary>Renders the current frame as a PNG: full, video only, or subtitles only.</summary>
	public Task<byte[]> GetFrameAsync(FrameType type) {
		var info = VideoInfo ?? throw new InvalidOperationException("No video is loaded.");
		var frame = _currentFrame;
		var subtitles = _document.ToAss();
		return Task.Run(() => _provider.RenderFrame(info, frame, type, subtitles));
	}

	private void PlayRange(int from, int to) {
		if (VideoInfo is not { } info) return;
		StopPlaying();
		IsPaused = false;
		SeekTo(from);
		_playStart = _currentFrame;
		_playEnd = Math.Clamp(to, _playStart, info.FrameCount - 1);
		_context ??= SynchronizationContext.Current;
		IsVideoPlaying = true;
		_audio.Play();
		_clock.Restart();
		var period = Math.Max(10, 500 * info.RateDenominator / info.RateNumerator);
		_timer = new Timer(_ => Post(Tick), null, period, period);
	}

	private void Tick() {
		if (!IsVideoPlaying) return;
		var frame = FrameFromTime(TimeFromFrame(_playStart) + Time.FromMilliseconds(_clock.ElapsedMilliseconds));
		if (frame >= _playEnd) {
			StopPlaying();
			frame = _playEnd;
		}
		SeekTo(frame);
	}

	private void StopPlaying() {
		_timer?.Dispose();
		_timer = null;
		_clock.Stop();
		_audio.Stop();
		IsVideoPlaying = false;
	}

	// Renders the latest frame asked for; frames asked for while one renders are skipped but the last.
	private async void RenderWanted() {
		_rendering = true;
		while (_renderWanted >= 0 && VideoInfo is { } info) {
			var frame = _renderWanted;
			_renderWanted = -1;
			var subtitles = _document.ToAss();
			byte[]? png;
			try { png = await Task.Run(() => _provider.RenderFrame(info, frame, FrameType.Full, subtitles)); }
			catch (InvalidDataException) { png = null; }
			if (png is not null && VideoInfo == info) Post(() => RenderedFrame = png);
		}
		_rendering = false;
	}

	private void Post(Action action) {
		if (_context is null || _context == SynchronizationContext.Current) action();
		else _context.Post(_ => action(), null);
	}

	private void RaisePosition() {
		this.RaisePropertyChanged(nameof(CurrentFrame));
		this.RaisePropertyChanged(nameof(CurrentTime));
	}

	private void RaiseDisplay() {
		this.RaisePropertyChanged(nameof(DisplayWidth));
		this.RaisePropertyChanged(nameof(DisplayHeight));
		this.RaisePropertyChanged(nameof(DisplayAngle));
	}

	private int DisplaySize(bool width) {
		if (VideoInfo is not { } v) return 0;
		var angle = DisplayAngle * Math.PI / 180;
		var (cos, sin) = (Math.Abs(Math.Cos(angle)), Math.Abs(Math.Sin(angle)));
		var (w, h) = (v.Width * ScaleFactor.Multiplier, v.Height * ScaleFactor.Multiplier);
		return (int)Math.Round(width ? w * cos + h * sin : w * sin + h * cos);
	}
}
