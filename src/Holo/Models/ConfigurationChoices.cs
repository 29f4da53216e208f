namespace Holo.Models;

/// <summary>How event times are placed when there is video: on frame boundaries, or anywhere.</summary>
public enum TimingMode { SnapToFrame, FreePlacement }

/// <summary>The program's colours: the system's choice, light or dark.</summary>
public enum Theme { Default, Light, Dark }

/// <summary>How much the program tells chat programs of what the user is doing.</summary>
public enum RichPresenceLevel { Enabled, TimeOnly, Disabled }

/// <summary>Which fields of an event an edit is carried to on the other selected events.</summary>
public enum PropagationScope { All, NonText, None }

/// <summary>Where saved video frames go: beside the video or beside the subtitles.</summary>
public enum SaveFramesLocation { WithVideo, WithSubtitles }
