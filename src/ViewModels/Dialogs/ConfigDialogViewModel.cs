using System.IO.Abstractions;
using Ameko.DataModels;
using Ameko.DataModels.Dialogs;
using Ameko.I18N;
using Ameko.Localisation;
using Ameko.Messages;
using Holo.Configuration;
using Holo.Models;
using Microsoft.Extensions.Logging;
using ReactiveUI;
using ReactiveUI.Primitives;

namespace Ameko.ViewModels.Dialogs;

/// <summary>
/// The configuration dialog: edits the program's configuration in place; a spellcheck language without
/// a dictionary is offered for download. The caller saves the configuration when the dialog closes.
/// </summary>
public partial class ConfigDialogViewModel : TestableContentDialogViewModel {
	public GlobalConfiguration Configuration { get; }
	public LanguageProvider LanguageProvider { get; } = new();
	public IReadOnlyList<SpellcheckLanguage> SpellcheckLanguages { get; } = Dictionaries.Languages;

	public IReadOnlyList<Choice<RichPresenceLevel>> RichPresenceLevels { get; } = [
		new(Config.Config_RpcLevel_Enabled, RichPresenceLevel.Enabled), new(Config.Config_RpcLevel_TimeOnly, RichPresenceLevel.TimeOnly),
		new(Config.Config_RpcLevel_Disabled, RichPresenceLevel.Disabled),
	];
	public IReadOnlyList<Choice<PropagationScope>> PropagationScopes { get; } = [
		new(Config.Config_PropFields_All, PropagationScope.All), new(Config.Config_PropFields_NonText, PropagationScope.NonText),
		new(Config.Config_PropFields_None, PropagationScope.None),
	];
	public IReadOnlyList<Choice<SaveFramesLocation>> SaveFramesOptions { get; } = [
		new(Config.Config_SaveFrames_WithVideo, SaveFramesLocation.WithVideo), new(Config.Config_SaveFrames_WithSubtitles, SaveFramesLocation.WithSubtitles),
	];
	public IReadOnlyList<Choice<Theme>> Themes { get; } = [
		new(Config.Config_Theme_Default, Theme.Default), new(Config.Config_Theme_Light, Theme.Light), new(Config.Config_Theme_Dark, Theme.Dark),
	];

	/// <summary>Offers the dictionary of a chosen language that has none installed.</summary>
	public Interaction<InstallDictionaryDialogViewModel, EmptyMessage?> ShowInstallDictionaryDialog { get; } = new();

	public ConfigDialogViewModel(ILoggerFactory? lf, AmekoSettings? ss, IFileSystem? fs, GlobalConfiguration configuration) :
		base(lf, ss, fs) {
		Configuration = configuration;
		this.WhenAnyValue(x => x.Configuration.SpellcheckCulture).Skip(1)
			.Where(c => !Dictionaries.IsInstalled(FileSystem, c))
			.Subscribe(c => ShowInstallDictionaryDialog.Handle(new InstallDictionaryDialogViewModel(lf, Settings, FileSystem,
				Configuration.DictionaryServerUrl, c, Spellcheck.Spellcheck_Install_ConfigHeader)));
	}
}

/// <summary>One entry of a list of choices: its shown name and its value.</summary>
public record Choice<T>(string Name, T Value);
