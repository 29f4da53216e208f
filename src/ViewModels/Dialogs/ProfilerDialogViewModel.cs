using System.IO.Abstractions;
using System.Windows.Input;
using Ameko.DataModels;
using Ameko.DataModels.Dialogs;
using Ameko.Localisation;
using Holo;
using Holo.Media;
using Holo.Models;
using Microsoft.Extensions.Logging;
using ReactiveUI;
using ReactiveUI.Primitives;

namespace Ameko.ViewModels.Dialogs;

/// <summary>
/// Subtitle profiler: times how long the renderer takes to draw each event of the script, the selection
/// or the active line, and exports the result as text.
/// </summary>
public partial class ProfilerDialogViewModel : TestableContentDialogViewModel {
	/// <summary>Asks where to export the result; gives the path, or null.</summary>
	public Interaction<RxVoid, string?> SaveProfileDialog { get; } = new();

	public ProfilerDialogViewModel(ILoggerFactory? lf, AmekoSettings? ss, IFileSystem? fs, Workspace workspace) : base(lf, ss, fs) {
		(ViewportWidth, ViewportHeight) = SubtitleProfiler.ScriptResolution(workspace.Document);
		this.WhenAnyValue(x => x.Result).Subscribe(_ => this.RaisePropertyChanged(nameof(Description)));
		StartCommand = ReactiveCommand.CreateFromTask(async () => {
			IsProcessing = true;
			CurrentProgress = 0;
			var (target, (w, h)) = (SelectedTarget, OverrideViewportSize
				? (ViewportWidth, ViewportHeight) : SubtitleProfiler.ScriptResolution(workspace.Document));
			var progress = new Progress<double>(p => CurrentProgress = p);
			try { Result = await Task.Run(() => SubtitleProfiler.Profile(workspace, target, w, h, progress)); }
			finally { IsProcessing = false; }
		}, this.WhenAnyValue(x => x.IsProcessing, p => !p));
		ExportCommand = ReactiveCommand.CreateFromTask(async () => {
			if (Result is { } result && await SaveProfileDialog.Handle(RxVoid.Default) is { } path)
				FileSystem.File.WriteAllText(path, result.AsText());
		}, this.WhenAnyValue(x => x.Result, x => x.IsProcessing, (r, p) => r is not null && !p));
	}

	/// <summary>
	/// If processing is currently taking place
	/// </summary>
	[Reactive] public partial bool IsProcessing { get; set; }

	/// <summary>
	/// Current profiling result, or null if no profiling has been done
	/// </summary>
	[Reactive] public partial ProfileResult? Result { get; set; }

	#region UI Models

	/// <summary>
	/// Currently selected target for profiling
	/// </summary>
	[Reactive] public partial ProfileTarget SelectedTarget { get; set; }
		= ProfileTarget.Everything;

	/// <summary>
	/// User can specify viewport size instead of inferring it from the script
	/// </summary>
	[Reactive] public partial bool OverrideViewportSize { get; set; }

	/// <summary>
	/// Number in px defining width of the video viewport
	/// </summary>
	[Reactive] public partial int ViewportWidth { get; set; }

	/// <summary>
	/// Number in px defining height of the video viewport
	/// </summary>
	[Reactive] public partial int ViewportHeight { get; set; }

	/// <summary>
	/// The current progress of processing
	/// </summary>
	[Reactive] public partial double CurrentProgress { get; set; }

	/// <summary>
	/// Description of an event that led to the creation of a given profiling result
	/// </summary>
	public string? Description => Result switch {
		ScriptProfileResult => "Ameko_Profiler_Desc_Script".ToLoc(),
		LineProfileResult => "Ameko_Profiler_Desc_Line".ToLoc(),
		SelectionProfileResult => "Ameko_Profiler_Desc_Selection".ToLoc(),
		StartupProfileResult => "Ameko_Profiler_Desc_Startup".ToLoc(),
		_ => null,
	};

	#endregion

	#region Commands

	/// <summary>
	/// Both commands are get-only and must be assigned in a constructor; Result stays null until a
	/// profile finishes, and Description then yields null for it or for any unlisted result type.
	/// </summary>
	public ICommand StartCommand { get; }
	public ICommand ExportCommand { get; }

	#endregion
}
