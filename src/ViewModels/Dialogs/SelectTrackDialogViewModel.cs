/*
 * Takes the track list and the current track's index, preselects the track with that index, and on
 * confirmation returns the selected track's Index.
 */
using System.IO.Abstractions;
using Ameko.DataModels;
using Ameko.DataModels.Dialogs;
using Ameko.Messages;
using Microsoft.Extensions.Logging;
using ReactiveUI;
using ReactiveUI.Primitives;

namespace Ameko.ViewModels.Dialogs;

/// <summary>
/// Lists the video's audio tracks; its command gives the chosen one's index in a <see cref="SelectTrackMessage"/>.
/// </summary>
public partial class SelectTrackDialogViewModel : TestableContentDialogViewModel {
	public IReadOnlyList<TrackInformation> Tracks { get; }
	[Reactive] public partial TrackInformation? SelectedTrack { get; set; }

	public SelectTrackDialogViewModel(ILoggerFactory? lf, AmekoSettings? ss, IFileSystem? fs,
		IReadOnlyList<TrackInformation> tracks, int current = 0) : base(lf, ss, fs) {
		Tracks = tracks;
		// When no track has index current, SelectedTrack starts null; the command below is
		// disabled until a track is chosen, so it reads SelectedTrack only while it is not null.
		SelectedTrack = tracks.FirstOrDefault(t => t.Index == current);
		SelectTrackCommand = ReactiveCommand.Create(
			() => new SelectTrackMessage(SelectedTrack!.Index),
			this.WhenAnyValue(x => x.SelectedTrack).Select(t => t is not null));
	}

	#region Commands

	public ReactiveCommand<RxVoid, SelectTrackMessage> SelectTrackCommand { get; }

	#endregion
}
