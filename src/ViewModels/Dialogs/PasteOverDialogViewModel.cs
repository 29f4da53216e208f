/*
 * Holds the paste-over choices: a master flag plus one flag for each event field (comment, layer,
 * times, style, actor, margins, effect, text), all loaded from Settings in the constructor. Preset
 * commands switch whole groups of flags at once. ConfirmCommand packs the current flags into a
 * PasteOverDialogClosedMessage. Because it builds a new settings record with a `with` expression,
 * the dialog itself never writes back to Settings, and the message's receiver decides what to
 * keep.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO.Abstractions;
using System.Windows.Input;
using Ameko.DataModels;
using Ameko.DataModels.Dialogs;
using Ameko.Localisation;
using Ameko.Messages;
using Microsoft.Extensions.Logging;
using ReactiveUI;
using ReactiveUI.Primitives;

namespace Ameko.ViewModels.Dialogs;

public partial class PasteOverDialogViewModel : TestableContentDialogViewModel {
	/// <summary>
	/// The master switch is stored in PasteOverAss rather than a field setting of its own, and each
	/// preset sets it together with its fields.
	/// </summary>
	[Reactive] public partial bool AreFieldsEnabled { get; set; }
	[Reactive] public partial bool Comment { get; set; }
	[Reactive] public partial bool Layer { get; set; }
	[Reactive] public partial bool StartTime { get; set; }
	[Reactive] public partial bool EndTime { get; set; }
	[Reactive] public partial bool Style { get; set; }
	[Reactive] public partial bool Actor { get; set; }
	[Reactive] public partial bool MarginLeft { get; set; }
	[Reactive] public partial bool MarginRight { get; set; }
	[Reactive] public partial bool MarginVertical { get; set; }
	[Reactive] public partial bool Effect { get; set; }
	[Reactive] public partial bool Text { get; set; }

	/// <summary>
	/// Constructor solely for the purpose of xaml designer.
	/// </summary>
	[ExcludeFromCodeCoverage]
	public PasteOverDialogViewModel() : this(null!, null!, null!) { }

	public PasteOverDialogViewModel(ILoggerFactory? lf, AmekoSettings? ss, IFileSystem? fs) :
		base(lf, ss, fs) {

		// Settings.Copy() followed by `with` yields a fresh record that keeps every other setting
		// as it was and replaces only the twelve paste-over values with the current flags.
		ConfirmCommand = ReactiveCommand.Create(
			() => new PasteOverDialogClosedMessage(
				Settings.Copy() with {
					PasteOverAss = AreFieldsEnabled,
					PasteOverComment = Comment,
					PasteOverLayer = Layer,
					PasteOverStartTime = StartTime,
					PasteOverEndTime = EndTime,
					PasteOverStyle = Style,
					PasteOverActor = Actor,
					PasteOverMarginLeft = MarginLeft,
					PasteOverMarginRight = MarginRight,
					PasteOverMarginVertical = MarginVertical,
					PasteOverEffect = Effect,
					PasteOverText = Text,
				})
		);
		SelectAllCommand = ReactiveCommand.Create(
			() => {
				AreFieldsEnabled = true;
				// Chained assignment evaluates right to left, so all eleven field flags get the
				// same value, and each raises its own change notification.
				Text = Comment = Layer = StartTime = EndTime = Style =
					Actor = MarginLeft = MarginRight =
						MarginVertical = Effect = true;
			}
		);
		SelectNoneCommand = ReactiveCommand.Create(
			() => {
				AreFieldsEnabled = false;
				Text = Comment = Layer = StartTime = EndTime = Style =
					Actor = MarginLeft = MarginRight =
						MarginVertical = Effect = false;
			}
		);
		// Times preset turns on only start and end time plus AreFieldsEnabled; every other
		// field is cleared so the result is exactly this set.
		SelectTimesCommand = ReactiveCommand.Create(
			() => {
				AreFieldsEnabled = StartTime = EndTime = true;
				Text = Comment = Layer = Style = Actor = MarginLeft = MarginRight =
					MarginVertical = Effect = false;
			}
		);
		// Text preset keeps AreFieldsEnabled on alongside Text, matching the times preset; all
		// remaining fields are switched off.
		SelectTextCommand = ReactiveCommand.Create(
			() => {
				AreFieldsEnabled = Text = true;
				Comment = Layer = StartTime = EndTime = Style =
					Actor = MarginLeft = MarginRight =
						MarginVertical = Effect = false;
			}
		);

		// Each flag starts from the PasteOver setting of matching name, mirroring the mapping in
		// ConfirmCommand, so a change to one list must be made in the other.
		AreFieldsEnabled = Settings.PasteOverAss;
		Comment = Settings.PasteOverComment;
		Layer = Settings.PasteOverLayer;
		StartTime = Settings.PasteOverStartTime;
		EndTime = Settings.PasteOverEndTime;
		Style = Settings.PasteOverStyle;
		Actor = Settings.PasteOverActor;
		MarginLeft = Settings.PasteOverMarginLeft;
		MarginRight = Settings.PasteOverMarginRight;
		MarginVertical = Settings.PasteOverMarginVertical;
		Effect = Settings.PasteOverEffect;
		Text = Settings.PasteOverText;
	}

	#region Commands

	/// <summary>
	/// Executing this command returns the message as its result and applies nothing itself.
	/// </summary>
	public ReactiveCommand<RxVoid, PasteOverDialogClosedMessage> ConfirmCommand { get; }
	public ICommand SelectAllCommand { get; }
	public ICommand SelectNoneCommand { get; }
	public ICommand SelectTimesCommand { get; }
	public ICommand SelectTextCommand { get; }

	#endregion
}
