using System.Reactive;
using Ameko.ViewModels.Dialogs;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using ReactiveUI;

namespace Ameko.Views.Dialogs;

public partial class ProjectConfigDialog : Window
{
	public ProjectConfigDialog()
	{
		InitializeComponent();
	}

	private void TextBox_KeyDown(object? sender, KeyEventArgs e)
	{
		switch (e.Key)
		{
			case Key.Escape:
			case Key.W when (e.KeyModifiers.HasFlag(KeyModifiers.Control) || e.KeyModifiers.HasFlag(KeyModifiers.Meta)):
				Close();
				break;
		}
	}
}
