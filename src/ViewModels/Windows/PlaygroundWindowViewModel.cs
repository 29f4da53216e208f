using System.Text;
using System.Windows.Input;
using AvaloniaEdit.Document;
using Jint;
using Jint.Native;
using Jint.Runtime;
using Jint.Runtime.Interop;
using ReactiveUI;

namespace Ameko.ViewModels.Windows;

/// <summary>
/// The script playground: JavaScript typed in an editor, run with Jint; what it printed and the
/// value it ended with, or its error, shown as output.
/// </summary>
public partial class PlaygroundWindowViewModel : ReactiveObject {
	public TextDocument Document { get; } = new();

	[Reactive] public partial string Output { get; set; } = string.Empty;
	[Reactive] public partial bool IsRunning { get; set; }

	public PlaygroundWindowViewModel() {
		ResetCommand = ReactiveCommand.Create(() => { Document.Text = string.Empty; });
		ExecuteCommand = ReactiveCommand.CreateFromTask(async () => {
			var code = Document.Text;
			IsRunning = true;
			try { Output = await Task.Run(() => Run(code)); }
			finally { IsRunning = false; }
		});
	}

	/// <summary>Runs <paramref name="code"/>; gives its printed lines, then its value or its error.</summary>
	public static string Run(string code) {
		var output = new StringBuilder();
		var engine = new Engine();
		var console = new JsObject(engine);
		console.Set("log", new ClrFunction(engine, "log", (_, args) => {
			output.AppendLine(string.Join(' ', args.Select(TypeConverter.ToString)));
			return JsValue.Undefined;
		}));
		engine.SetValue("console", console);
		try {
			var result = engine.Evaluate(code);
			if (!result.IsUndefined()) output.AppendLine("=> " + TypeConverter.ToString(result));
		}
		catch (JavaScriptException e) {
			output.AppendLine($"Error (line {e.Location.Start.Line}): {e.Message}");
		}
		catch (Exception e) {
			output.AppendLine("Error: " + e.Message);
		}
		return output.ToString();
	}

	#region Commands

	public ICommand ResetCommand { get; }
	public ICommand ExecuteCommand { get; }

	#endregion
}
