using System.IO.Abstractions;
using Ameko.DataModels;
using Ameko.DataModels.Dialogs;
using Ameko.Messages;
using Holo.Configuration;
using Microsoft.Extensions.Logging;
using ReactiveUI;
using ReactiveUI.Primitives;

namespace Ameko.ViewModels.Dialogs;

/// <summary>
/// Offers the missing dictionary of a spellcheck language: Download fetches it from the dictionary server
/// into the dictionaries folder, Ignore leaves it. A failed download keeps the dialog open and tells why.
/// </summary>
public partial class InstallDictionaryDialogViewModel : TestableContentDialogViewModel {
	public string Locale { get; }

	/// <summary>What the dialog says at its top; the reason, after a failed download.</summary>
	[Reactive] public partial string Header { get; set; }

	/// <summary>False while the download runs.</summary>
	[ObservableAsProperty] public partial bool IsInputEnabled { get; }

	public InstallDictionaryDialogViewModel(ILoggerFactory? lf, AmekoSettings? ss, IFileSystem? fs, string? serverUrl, string locale, string header) :
		base(lf, ss, fs) {
		Locale = locale;
		Header = header;
		IgnoreCommand = ReactiveCommand.Create(() => new EmptyMessage());
		DownloadCommand = ReactiveCommand.CreateFromTask(async () => {
			try { await Dictionaries.DownloadAsync(FileSystem, serverUrl, locale); }
			catch (Exception e) when (e is HttpRequestException or InvalidOperationException or IOException) {
				Header = e.Message;
				throw; // no message: the dialog stays open
			}
			return new EmptyMessage();
		});
		DownloadCommand.ThrownExceptions.Subscribe(e => Logger.LogWarning(e, "Dictionary {Locale} could not be downloaded", locale));
		_isInputEnabledHelper = DownloadCommand.IsExecuting.Select(x => !x).ToProperty(this, x => x.IsInputEnabled, true);
	}

	#region Commands

	public ReactiveCommand<RxVoid, EmptyMessage> IgnoreCommand { get; }
	public ReactiveCommand<RxVoid, EmptyMessage> DownloadCommand { get; }

	#endregion
}
