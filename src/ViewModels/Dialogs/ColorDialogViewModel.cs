using System.IO.Abstractions;
using Ameko.DataModels;
using Ameko.DataModels.Dialogs;
using Ameko.Messages;
using Avalonia.Media;
using Microsoft.Extensions.Logging;
using ReactiveUI;
using ReactiveUI.Primitives;

namespace Ameko.ViewModels.Dialogs;

/// <summary>
/// Picks one ASS colour, alpha included; Select gives it back in a <see cref="ColorDialogClosedMessage"/>.
/// </summary>
public partial class ColorDialogViewModel : TestableContentDialogViewModel {
	/// <summary>Shows the spectrum as a ring instead of a box.</summary>
	[Reactive] public partial bool UseRing { get; set; }
	[Reactive] public partial HsvColor HsvColor { get; set; }
	/// <summary>The picked colour in ASS form, <c>&amp;HAABBGGRR</c>.</summary>
	[ObservableAsProperty] public partial string AssColor { get; }

	public ColorDialogViewModel(ILoggerFactory? lf, AmekoSettings? ss, IFileSystem? fs, AssCS.Color color) :
		base(lf, ss, fs) {
		HsvColor = ToHsv(color);
		_assColorHelper = this.WhenAnyValue(x => x.HsvColor)
			.Select(h => FromHsv(h).AsStyleColor())
			.ToProperty(this, x => x.AssColor);
		SelectColorCommand = ReactiveCommand.Create(() => new ColorDialogClosedMessage(FromHsv(HsvColor)));
	}

	/// <summary>ASS alpha counts transparency (0 is opaque), Avalonia's counts opacity.</summary>
	public static HsvColor ToHsv(AssCS.Color c) =>
		Color.FromArgb((byte)(255 - c.Alpha), c.Red, c.Green, c.Blue).ToHsv();

	public static AssCS.Color FromHsv(HsvColor hsv) {
		var c = hsv.ToRgb();
		return AssCS.Color.FromRgba(c.R, c.G, c.B, (byte)(255 - c.A));
	}

	#region Commands

	public ReactiveCommand<RxVoid, ColorDialogClosedMessage> SelectColorCommand { get; }

	#endregion
}
