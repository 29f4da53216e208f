using System.IO.Abstractions;
using Ameko.DataModels;
using Ameko.DataModels.Dialogs;
using Ameko.Messages;
using AssCS;
using Microsoft.Extensions.Logging;
using ReactiveUI;
using ReactiveUI.Primitives;

namespace Ameko.ViewModels.Dialogs;

/// <summary>
/// Edits a copy of one style of a document; Save gives the copy, renamed, in a
/// <see cref="StyleEditorDialogClosedMessage"/>. A name that is empty or another style's is flagged.
/// </summary>
public partial class StyleEditorDialogViewModel : TestableContentDialogViewModel {
	/// <summary>The copy the dialog edits; the document's style is untouched until the caller applies it.</summary>
	public Style EditStyle { get; }

	[Reactive] public partial string StyleName { get; set; }
	[ObservableAsProperty] public partial bool IsNameInvalid { get; }
	[ObservableAsProperty] public partial Color PrimaryColor { get; }
	[ObservableAsProperty] public partial Color SecondaryColor { get; }
	[ObservableAsProperty] public partial Color OutlineColor { get; }
	[ObservableAsProperty] public partial Color ShadowColor { get; }

	/// <summary>Shows ColorDialog; gives its message, or null when it was closed without one.</summary>
	public Interaction<ColorDialogViewModel, ColorDialogClosedMessage?> ShowColorDialog { get; } = new();

	public StyleEditorDialogViewModel(ILoggerFactory? lf, AmekoSettings? ss, IFileSystem? fs, Style style, Document document) :
		base(lf, ss, fs) {
		EditStyle = style.Clone();
		StyleName = style.Name;
		_isNameInvalidHelper = this.WhenAnyValue(x => x.StyleName)
			.Select(n => string.IsNullOrWhiteSpace(n) || document.Styles.Any(s => s != style && s.Name == n))
			.ToProperty(this, x => x.IsNameInvalid);
		_primaryColorHelper = this.WhenAnyValue(x => x.EditStyle.PrimaryColor).ToProperty(this, x => x.PrimaryColor);
		_secondaryColorHelper = this.WhenAnyValue(x => x.EditStyle.SecondaryColor).ToProperty(this, x => x.SecondaryColor);
		_outlineColorHelper = this.WhenAnyValue(x => x.EditStyle.OutlineColor).ToProperty(this, x => x.OutlineColor);
		_shadowColorHelper = this.WhenAnyValue(x => x.EditStyle.ShadowColor).ToProperty(this, x => x.ShadowColor);

		// The parameter is the style's own colour object, so its reference tells which of the four it is.
		EditColorCommand = ReactiveCommand.CreateFromTask<Color>(async color => {
			var message = await ShowColorDialog.Handle(new ColorDialogViewModel(lf, Settings, FileSystem, color));
			if (message is null) return;
			if (ReferenceEquals(color, EditStyle.PrimaryColor)) EditStyle.PrimaryColor = message.Color;
			else if (ReferenceEquals(color, EditStyle.SecondaryColor)) EditStyle.SecondaryColor = message.Color;
			else if (ReferenceEquals(color, EditStyle.OutlineColor)) EditStyle.OutlineColor = message.Color;
			else if (ReferenceEquals(color, EditStyle.ShadowColor)) EditStyle.ShadowColor = message.Color;
		});
		SaveCommand = ReactiveCommand.Create(() => {
			EditStyle.Name = StyleName;
			return new StyleEditorDialogClosedMessage(EditStyle);
		}, this.WhenAnyValue(x => x.IsNameInvalid).Select(invalid => !invalid));
	}

	#region Commands

	public ReactiveCommand<Color, RxVoid> EditColorCommand { get; }
	public ReactiveCommand<RxVoid, StyleEditorDialogClosedMessage> SaveCommand { get; }

	#endregion
}
