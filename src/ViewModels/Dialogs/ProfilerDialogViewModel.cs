using System.Windows.Input;
using Ameko.DataModels.Dialogs;
using Ameko.Localisation;
using Holo.Models;
using ReactiveUI;

namespace Ameko.ViewModels.Dialogs;

public partial class ProfilerDialogViewModel : TestableContentDialogViewModel {
	/// <summary>
	/// If processing is currently taking place
	/// </summary>
	[Reactive] public bool IsProcessing { get; set; }

	/// <summary>
	/// Currnet profiling result, or null if no profiling has been done
	/// </summary>
	[Reactive] public ProfileResult? Result { get; set; }

	#region UI Models

	/// <summary>
	/// Currently selected target for profiling
	/// </summary>
	[Reactive] public ProfileTarget SelectedTarget { get; set; }
		= ProfileTarget.Everything;

	/// <summary>
	/// User can specify viewport size instead of inferring it from the script
	/// </summary>
	[Reactive] public bool OverrideViewportSize { get; set; }

	/// <summary>
	/// Number in px defining width of the videor viewport
	/// </summary>
	[Reactive] public int ViewportWidth { get; set; }

	/// <summary>
	/// Number in px defining height of the videor viewport
	/// </summary>
	[Reactive] public int ViewportHeight { get; set; }

	/// <summary>
	/// The current progress of processing
	/// </summary>
	[Reactive] public double CurrentProgress { get; set; }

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
