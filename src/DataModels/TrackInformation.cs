namespace Ameko.DataModels;

/// <summary>An audio track of the loaded video: its name and its index among the audio tracks.</summary>
public record TrackInformation(string Name, int Index);
