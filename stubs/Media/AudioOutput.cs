// Stand-in for the sound output of the native media library: there is no sound device here,
// so it keeps the state a player has (the loaded track, playing, muted) and makes no sound.
namespace Holo.Media;

/// <summary>Audio output: which track of which file is loaded, whether it plays, whether it is muted.</summary>
public sealed class AudioOutput {
	public string? Path { get; private set; }
	public int Track { get; private set; }
	public bool IsPlaying { get; private set; }
	public bool IsMuted { get; set; }

	/// <summary>Loads audio track <paramref name="track"/> of the file at <paramref name="path"/>.</summary>
	public void Load(string? path, int track) {
		Path = path;
		Track = track;
		IsPlaying = false;
	}

	public void Play() => IsPlaying = Path is not null;
	public void Stop() => IsPlaying = false;
}
