using System.Collections.ObjectModel;
using System.Windows.Input;
using Ameko.DataModels.Dialogs;
using Holo;
using ReactiveUI;

namespace Ameko.ViewModels.Dialogs;

public partial class ProjectConfigDialogViewModel : TestableContentDialogViewModel {
	public Project Project { get; }

	#region UI models

	/// <summary>
	/// Starts as null despite the non-nullable type, so anything reading it before binding must
	/// allow for null.
	/// </summary>
	[Reactive]
	public string NewCustomWord { get; set; } = null!;

	[ObservableAsProperty]
	public bool CanAddWord { get; } = false;

	public ICommand AddWordCommand { get; }

	/// <summary>
	/// Observable copy of a read-only list, so it can be bound by a list view. This should not
	/// be kept in sync with <see cref="Project.CustomWords"/>.
	/// </summary>
	public ObservableCollection<string> CustomWordSelection { get; } = [];

	/// <summary>
	/// CustomWordSelection is a separate observable copy and is deliberately not synced with
	/// Project.CustomWords, so edits to one are not reflected in the other.
	/// </summary>
	[ObservableAsProperty]
	public bool CanRemoveWords { get; } = false;

	public ICommand RemoveWordsCommand { get; }

	public string[] AvailableLanguages { get; }
	public string[] AvailableCaptionStandards { get; }

	#endregion
}
