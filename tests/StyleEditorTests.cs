/*
 * Tests the style editor and colour dialog view models, both alone and through the tab's
 * EditStyleCommand with the dialogs answered by interaction handlers. Colours are checked in ASS
 * form, &HAABBGGRR, where alpha is inverted from Avalonia's, so 00 means opaque.
 */
using Ameko.I18N;
using Ameko.Messages;
using Ameko.ViewModels.Dialogs;
using Ameko.Views.Dialogs;
using AssCS;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.VisualTree;
using ReactiveUI.Primitives;

namespace Ameko.Tests;

public class StyleEditorTests
{
    [AvaloniaFact]
    public void EditedStyleLandsInTheDocumentAndItsEventsFollowTheRename()
    {
        var (vm, fs) = DocumentTests.OpenSample();
        var tab = vm.SelectedTab!;
        var ws = tab.Workspace;
        var events = ws.Document.Events;
        ws.SetSelection(events[0], [events[0]]);
        tab.ShowStyleEditorDialog.RegisterHandler(context =>
        {
            var editor = context.Input;
            editor.ShowColorDialog.RegisterHandler(c =>
            {
                // Opaque red 0x11, green 0x22, blue 0x33 becomes &H00332211: alpha 0xFF inverts to
                // 00, and the channels are written blue first.
                c.Input.HsvColor = Avalonia.Media.Color.FromArgb(0xFF, 0x11, 0x22, 0x33).ToHsv();
                c.Input.SelectColorCommand.Execute().Subscribe(c.SetOutput);
            });
            editor.EditStyle.FontSize = 60;
            // Renaming Default to Main must also rewrite the Style field of each event that used
            // Default, which the check below sees as Main, Sign, Main.
            editor.StyleName = "Main";
            editor.EditColorCommand.Execute(editor.EditStyle.PrimaryColor).Subscribe();
            Assert.Equal("&H00332211", editor.PrimaryColor.AsStyleColor());
            editor.SaveCommand.Execute().Subscribe(context.SetOutput);
        });

        // The editor's result is applied asynchronously, so the test pumps until the first style
        // carries the new name.
        tab.EditStyleCommand.Execute(null);
        Ui.PumpUntil(() => ws.Document.Styles[0].Name == "Main");

        Assert.Equal(["Main", "Sign", "Main"], events.Select(e => e.Style));
        Assert.False(ws.IsSaved);
        vm.SaveSubtitleCommand.Execute(null);
        var file = fs.File.ReadAllText("/subs/a.ass");
        // The saved style line carries the new font size of 60 and the new primary colour, and no
        // Default style remains.
        Assert.Contains("Style: Main,Arial,60,&H00332211,&H000000FF,&H00000000,&H80000000,", file);
        Assert.DoesNotContain("Style: Default", file);
    }

    [Fact]
    public void AColourButtonChangesOnlyItsOwnColourEvenWhenTwoAreEqual()
    {
        var doc = Document.CreateDefault();
        var editor = new StyleEditorDialogViewModel(null, new(), null, doc.Styles[0], doc);
        var red = Color.FromRgba(255, 0, 0, 0);
        editor.ShowColorDialog.RegisterHandler(c => c.SetOutput(new ColorDialogClosedMessage(red)));

        // Outline and shadow start with equal colours, so the command must pick its target by the
        // field it was given, not by the colour's value.
        Assert.Equal(editor.EditStyle.OutlineColor, editor.EditStyle.ShadowColor);
        editor.EditColorCommand.Execute(editor.EditStyle.ShadowColor).Subscribe();

        Assert.Equal((red, "&H00000000"), (editor.ShadowColor, editor.OutlineColor.AsStyleColor()));
        // The change stays in the editor until it is saved, so the document's own style still has
        // the old shadow colour.
        Assert.Equal("&H00000000", doc.Styles[0].ShadowColor.AsStyleColor());
    }

    [AvaloniaFact]
    public void AnEmptyOrTakenNameIsFlaggedAndCannotBeSaved()
    {
        var doc = Document.Parse(DocumentTests.Sample);
        var editor = new StyleEditorDialogViewModel(null, new(), null, doc.Styles[0], doc);
        var canSave = false;
        editor.SaveCommand.CanExecute.Subscribe(v => canSave = v);
        var window = new StyleEditorDialog { ViewModel = editor };
        window.Show();
        Ui.Pump();
        // The warning TextBlock is found by its localized text.
        var warning = window.GetVisualDescendants().OfType<TextBlock>()
            .Single(t => t.Text == StyleEditor.StyleEditor_InvalidName);

        Assert.False(editor.IsNameInvalid || warning.IsVisible);
        Assert.True(canSave);
        editor.StyleName = "Sign";
        Ui.Pump();
        Assert.True(editor.IsNameInvalid && warning.IsVisible);
        Assert.False(canSave);
        // A name of only whitespace is flagged like an empty one.
        editor.StyleName = " ";
        Assert.True(editor.IsNameInvalid);
        editor.StyleName = "Other";
        Assert.False(editor.IsNameInvalid);
        window.Close();
    }

    [AvaloniaFact]
    public void ColourDialogRoundTripsAssFormWithAlpha()
    {
        // &H80102030 reads as alpha 0x80, blue 0x10, green 0x20 and red 0x30, which the dialog
        // returns as Color.FromRgba(0x30, 0x20, 0x10, 0x80).
        var dialog = new ColorDialogViewModel(null, new(), null, Color.FromAss("&H80102030"));
        Assert.Equal("&H80102030", dialog.AssColor);
        ColorDialogClosedMessage? message = null;
        dialog.SelectColorCommand.Execute().Subscribe(m => message = m);
        Assert.Equal(Color.FromRgba(0x30, 0x20, 0x10, 0x80), message!.Color);

        // Avalonia alpha 0x40 becomes ASS alpha 0xBF, that is 0xFF - 0x40, and red AA, green BB,
        // blue CC are written as CCBBAA.
        dialog.HsvColor = Avalonia.Media.Color.FromArgb(0x40, 0xAA, 0xBB, 0xCC).ToHsv();
        Assert.Equal("&HBFCCBBAA", dialog.AssColor);
    }
}
