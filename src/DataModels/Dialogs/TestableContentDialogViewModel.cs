using System.IO.Abstractions;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using ReactiveUI;

namespace Ameko.DataModels.Dialogs;

/// <summary>
/// Base of the dialog view models: the logger, the settings and the file system are handed in,
/// so tests can give a mock file system; what is not handed in is the real one.
/// </summary>
public abstract class TestableContentDialogViewModel : ReactiveObject {
	protected TestableContentDialogViewModel(ILoggerFactory? lf, AmekoSettings? ss, IFileSystem? fs) {
		FileSystem = fs ?? new FileSystem();
		Settings = ss ?? AmekoSettings.Load(FileSystem);
		Logger = (lf ?? NullLoggerFactory.Instance).CreateLogger(GetType());
	}

	protected ILogger Logger { get; }
	public AmekoSettings Settings { get; }
	public IFileSystem FileSystem { get; }
}
