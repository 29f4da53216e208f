using System.Collections.ObjectModel;
using System.IO.Abstractions;
using System.Windows.Input;
using Ameko.DataModels;
using Ameko.DataModels.Dialogs;
using Ameko.I18N;
using Ameko.Messages;
using Holo;
using Holo.Configuration;
using Microsoft.Extensions.Logging;
using ReactiveUI;
using ReactiveUI.Primitives;

namespace Ameko.ViewModels.Dialogs;

/// <summary>
/// Project configuration: the project's own CPS rules, soft line breaks, default layer, custom words and
/// spellcheck language; a language without a dictionary is offered for download.
/// </summary>
public partial class ProjectConfigDialogViewModel : TestableContentDialogViewModel {
	public Project Project { get; }

	/// <summary>Offers the dictionary of a chosen language that has none installed.</summary>
	public Interaction<InstallDictionaryDialogViewModel, EmptyMessage?> ShowInstallDictionaryDialog { get; } = new();

	public ProjectConfigDialogViewModel(ILoggerFactory? lf, AmekoSettings? ss, IFileSystem? fs, Project project, GlobalConfiguration configuration) :
		base(lf, ss, fs) {
		Project = project;
		_canAddCustomWordHelper = this.WhenAnyValue(x => x.CustomWordInput).Select(CanAdd).ToProperty(this, x => x.CanAddCustomWord);
		_canRemoveCustomWordsHelper = this.WhenAnyValue(x => x.SelectedCustomWords.Count).Select(n => n > 0).ToProperty(this, x => x.CanRemoveCustomWords);
		AddCustomWordCommand = ReactiveCommand.Create(() => {
			if (!CanAdd(CustomWordInput)) return;
			Project.CustomWords.Add(CustomWordInput.Trim());
			CustomWordInput = string.Empty;
		});
		RemoveCustomWordsCommand = ReactiveCommand.Create(() => {
			foreach (var word in SelectedCustomWords.ToList()) Project.CustomWords.Remove(word);
			SelectedCustomWords.Clear();
		});
		this.WhenAnyValue(x => x.Project.SpellcheckCulture).Skip(1)
			.Where(c => c is not null && !Dictionaries.IsInstalled(FileSystem, c))
			.Subscribe(c => ShowInstallDictionaryDialog.Handle(new InstallDictionaryDialogViewModel(lf, Settings, FileSystem,
				configuration.DictionaryServerUrl, c!, Spellcheck.Spellcheck_Install_ProjectHeader)));
	}

	private bool CanAdd(string? word) => !string.IsNullOrWhiteSpace(word) && !Project.CustomWords.Contains(word.Trim());

	#region UI models

	/// <summary>
	/// Starts as null despite the non-nullable type, so anything reading it before binding must
	/// allow for null.
	/// </summary>
	[Reactive]
	public partial string CustomWordInput { get; set; } = null!;

	[ObservableAsProperty]
	public partial bool CanAddCustomWord { get; }

	public ICommand AddCustomWordCommand { get; }

	/// <summary>
	/// The words selected in the list view; a collection of its own, not <see cref="Project.CustomWords"/>.
	/// </summary>
	public ObservableCollection<string> SelectedCustomWords { get; } = [];

	[ObservableAsProperty]
	public partial bool CanRemoveCustomWords { get; }

	public ICommand RemoveCustomWordsCommand { get; }

	public IReadOnlyList<SpellcheckLanguage> SpellcheckLanguages { get; } = Dictionaries.Languages;
	public string[] AvailableCaptionStandards { get; }

	#endregion
}
