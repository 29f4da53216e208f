namespace Ameko.DataModels;

/// <summary>What Shift Times moves the times by: a time, a number of video frames, or milliseconds.</summary>
public enum ShiftTimesType {
	Time,
	Frames,
	Milliseconds,
}

/// <summary>Which way Shift Times moves the times: toward the end (later) or toward the start.</summary>
public enum ShiftTimesDirection {
	Forward,
	Backward,
}

/// <summary>Which events Shift Times moves.</summary>
public enum ShiftTimesFilter {
	AllEvents,
	SelectedEvents,
}

/// <summary>Which of an event's times Shift Times moves.</summary>
public enum ShiftTimesTarget {
	Start,
	End,
	Both,
}
