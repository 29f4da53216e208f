/*
 * Holds the remembered paste-over choices as a record and maps them to EventField flags for
 * Event.SetFields. It loads and saves them as JSON through an IFileSystem. Load returns the
 * defaults when no file exists or the JSON deserializes to null.
 */
using System.IO.Abstractions;
using System.Text.Json;
using AssCS;
using Holo.Configuration;

namespace Ameko.DataModels;

/// <summary>
/// The choices the dialogs remember across starts, kept as JSON in the user's config folder.
/// </summary>
public record AmekoSettings {
	/// <summary>
	/// This is the only choice that PasteOverFields does not map to a flag.
	/// </summary>
	public bool PasteOverAss { get; init; } = true;
	public bool PasteOverComment { get; init; }
	public bool PasteOverLayer { get; init; }
	public bool PasteOverStartTime { get; init; }
	public bool PasteOverEndTime { get; init; }
	public bool PasteOverStyle { get; init; }
	public bool PasteOverActor { get; init; }
	public bool PasteOverMarginLeft { get; init; }
	public bool PasteOverMarginRight { get; init; }
	public bool PasteOverMarginVertical { get; init; }
	public bool PasteOverEffect { get; init; }
	/// <summary>
	/// By default only the text is pasted over, so PasteOverFields starts as EventField.Text.
	/// </summary>
	public bool PasteOverText { get; init; } = true;

	/// <summary>The paste over choices as event fields.</summary>
	public EventField PasteOverFields =>
		(PasteOverComment ? EventField.Comment : 0) | (PasteOverLayer ? EventField.Layer : 0) |
		(PasteOverStartTime ? EventField.StartTime : 0) | (PasteOverEndTime ? EventField.EndTime : 0) |
		(PasteOverStyle ? EventField.Style : 0) | (PasteOverActor ? EventField.Actor : 0) |
		(PasteOverMarginLeft ? EventField.MarginLeft : 0) | (PasteOverMarginRight ? EventField.MarginRight : 0) |
		(PasteOverMarginVertical ? EventField.MarginVertical : 0) | (PasteOverEffect ? EventField.Effect : 0) |
		(PasteOverText ? EventField.Text : 0);

	/// <summary>
	/// The with-expression copies every member, and since all of them are bools the copy is
	/// independent.
	/// </summary>
	public AmekoSettings Copy() => this with { };

	public static string FilePath => Path.Combine(GlobalConfiguration.Folder, "settings.json");

	/// <summary>The saved settings, or the defaults when none are saved.</summary>
	public static AmekoSettings Load(IFileSystem fs) =>
		fs.File.Exists(FilePath)
			? JsonSerializer.Deserialize<AmekoSettings>(fs.File.ReadAllText(FilePath)) ?? new AmekoSettings()
			: new AmekoSettings();

	public void Save(IFileSystem fs) {
		// The config folder is created first, so the write works when the folder is missing; the
		// whole file is then replaced.
		fs.Directory.CreateDirectory(Path.GetDirectoryName(FilePath)!);
		fs.File.WriteAllText(FilePath, JsonSerializer.Serialize(this));
	}
}
