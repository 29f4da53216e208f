/*
 * Builds the style editor window entirely in code. The constructor stacks six titled sections and
 * a save button, and most controls bind by path to the view model, mostly under EditStyle. Each
 * section is a HeaderedContentControl that a window-level style re-templates into a bold header
 * over a rounded border. Converters go into the window's Resources before any section is built,
 * because the swatch and radio-button factories read them by key while they build. On activation
 * the window closes when the save command emits, and it answers the view model's color requests
 * with a ColorDialog.
 */
namespace Ameko.Views.Dialogs;

using System;
using Ameko.I18N;
using Ameko.ViewModels.Dialogs;
using Ameko.Views.Controls;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Platform;
using Avalonia.Styling;
using ReactiveUI;
using ReactiveUI.Avalonia;
using Ameko.Converters;
using Ameko.Messages;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Templates;
using ReactiveUI.Primitives;
using ReactiveUI.Primitives.Disposables;

/// <summary>
/// A dialog that lets the user edit a particular ASS style.
/// </summary>
public partial class StyleEditorDialog : ReactiveWindow<StyleEditorDialogViewModel>
{
    /// <summary>
    /// Builds the whole control tree first. HandleActivation then runs on each activation, and its
    /// subscriptions are disposed again on deactivation.
    /// </summary>
    public StyleEditorDialog()
    {
        InitializeComponent();
        this.WhenActivated(HandleActivation);
    }

    /// <summary>
    /// If no ViewModel is set when the window activates, nothing is wired: Save will not close the
    /// window and color requests go unanswered for that activation.
    /// </summary>
    private void HandleActivation(MultipleDisposable disposables)
    {
        if (ViewModel is not { } vm)
            return;

        // The method group binds to the Close overload that takes a result, so each value
        // SaveCommand emits becomes the dialog's result and ends the window.
        vm.SaveCommand
            .Subscribe(Close)
            .DisposeWith(disposables);

        // For each ShowColorDialog request a new ColorDialog is created, with the request's input
        // as its view model. The registration is tied to this activation through the disposables.
        vm.ShowColorDialog.RegisterDialog(this, input => new ColorDialog { ViewModel = input })
            .DisposeWith(disposables);
    }

    /// <summary>
    /// The width is fixed at 400 and the height follows the content, since SizeToContent is Height
    /// and the window cannot be resized. InitializeResources must run before the section factories,
    /// because the swatch, alignment and border-style factories cast entries out of Resources with
    /// the null-forgiving operator. The paths given to Binding carry no source, so they resolve
    /// against the window's data context. Sections appear top to bottom in the order they are
    /// added.
    /// </summary>
    private void InitializeComponent()
    {
        Width = 400;
        CanResize = false;
        SizeToContent = SizeToContent.Height;
        WindowStartupLocation = WindowStartupLocation.CenterOwner;
        Icon = new WindowIcon(AssetLoader.Open(new Uri("avares://Ameko/Assets/Ameko-Simplified-BG-64.ico")));
        Title = StyleEditor.StyleEditor_WindowTitle;

        InitializeResources();

        var root = new StackPanel { Margin = new Thickness(5) };
        root.Children.Add(CreateBasicInfoSection());
        root.Children.Add(CreateFontSection());
        root.Children.Add(CreateColorsSection());
        root.Children.Add(CreatePositioningSection());
        root.Children.Add(CreateDecorationSection());
        root.Children.Add(CreateAppearanceSection());

        var saveButton = new Button
        {
            HorizontalAlignment = HorizontalAlignment.Right,
            Margin = new Thickness(0, 4, 0, 0),
            IsDefault = true,
            Content = StyleEditor.StyleEditor_Button_Save,
        };
        saveButton.Classes.Add("Primary");
        saveButton.Bind(Button.CommandProperty, new Binding("SaveCommand"));
        root.Children.Add(saveButton);

        Content = root;
    }

    /// <summary>
    /// Registers the four converters under the keys that later lookups use. It also adds a style
    /// that gives every HeaderedContentControl in this window the same template.
    /// </summary>
    private void InitializeResources() {
        Resources["ColorConverter"] = new StyleColorConverter();
        Resources["AlignmentConverter"] = new StyleAlignmentConverter();
        Resources["BoxConverter"] = new StyleBorderBoxConverter();
        // This converter is not used by the factories. The header template fetches it to turn the
        // section's Foreground into its border brush.
        Resources["BorderConverter"] = new HccBorderConverter();

        // The style matches by type, so it reaches every section returned by the Create…Section
        // methods without any of them naming a template.
        Styles.Add(new Style(x => x.OfType<HeaderedContentControl>()) {
            Setters = {
                new Setter(TemplatedControl.TemplateProperty,
                    new FuncControlTemplate<HeaderedContentControl>(BuildHeaderedContentTemplate))
            }
        });
    }

    /// <summary>
    /// Produces a bold header presenter stacked above a bordered content presenter. Template
    /// bindings feed the control's Header and Content into the two presenters, so changing either
    /// on the control updates the template.
    /// </summary>
    private static Control BuildHeaderedContentTemplate(HeaderedContentControl control, INameScope scope) {
        var header = new ContentPresenter {
            FontWeight = FontWeight.Bold,
            Margin = new Thickness(0, 10, 0, 2)
        };
        header.Bind(ContentPresenter.ContentProperty, new TemplateBinding(HeaderedContentControl.HeaderProperty));

        var content = new ContentPresenter {
            Padding = new Thickness(5)
        };
        content.Bind(ContentPresenter.ContentProperty, new TemplateBinding(ContentControl.ContentProperty));

        var contentBorder = new Border {
            BorderThickness = new Thickness(2),
            CornerRadius = new CornerRadius(5),
            Child = content
        };
        // FindResource walks up from the templated control to the window's Resources, where
        // InitializeResources has already placed BorderConverter. If the lookup fails, the as-cast
        // leaves the converter null and Foreground is bound without conversion.
        contentBorder.Bind(Border.BorderBrushProperty, new TemplateBinding(TemplatedControl.ForegroundProperty) {
            Converter = control.FindResource("BorderConverter") as IValueConverter
        });

        var panel = new StackPanel();
        panel.Children.Add(header);
        panel.Children.Add(contentBorder);

        return new Border {
            Child = panel
        };
    }

    /// <summary>
    /// The red warning line is shown only while the view model's IsNameInvalid is true. The name
    /// box edits StyleName directly on the view model rather than under EditStyle.
    /// </summary>
    private static HeaderedContentControl CreateBasicInfoSection()
    {
        var panel = new StackPanel();

        var invalidName = new TextBlock
        {
            Foreground = Brushes.Red,
            Text = StyleEditor.StyleEditor_InvalidName,
        };
        invalidName.Bind(Visual.IsVisibleProperty, new Binding("IsNameInvalid"));
        panel.Children.Add(invalidName);

        var nameBox = new TextBox { PlaceholderText = StyleEditor.StyleEditor_NameBox_Watermark };
        nameBox.Bind(TextBox.TextProperty, new Binding("StyleName"));
        panel.Children.Add(nameBox);

        return new HeaderedContentControl
        {
            Header = StyleEditor.StyleEditor_Section_BasicInfo,
            Content = panel,
        };
    }

    /// <summary>
    /// The four equal columns give the family box three of them through its span and the size box
    /// the fourth, so the family field is about three times as wide. The size box shows whole
    /// numbers only ("0"), steps by 1 and has a floor of 0.
    /// </summary>
    private static HeaderedContentControl CreateFontSection()
    {
        var panel = new StackPanel { Spacing = 2 };

        var fontGrid = new Grid { ColumnDefinitions = new ColumnDefinitions("*,*,*,*") };

        var familyBox = new TextBox
        {
            Margin = new Thickness(0, 0, 2, 2),
            PlaceholderText = StyleEditor.StyleEditor_FontFamilyBox_Watermark,
        };
        Grid.SetColumn(familyBox, 0);
        Grid.SetRow(familyBox, 0);
        Grid.SetColumnSpan(familyBox, 3);
        familyBox.Bind(TextBox.TextProperty, new Binding("EditStyle.FontFamily"));
        fontGrid.Children.Add(familyBox);

        var sizeBox = new NumberTextBox
        {
            Padding = new Thickness(0),
            Margin = new Thickness(2, 0, 0, 2),
            FormatString = "0",
            Increment = 1m,
            Minimum = 0m,
        };
        Grid.SetColumn(sizeBox, 3);
        Grid.SetRow(sizeBox, 0);
        sizeBox.Bind(NumberTextBox.ValueProperty, new Binding("EditStyle.FontSize"));
        fontGrid.Children.Add(sizeBox);

        panel.Children.Add(fontGrid);

        // The four emphasis check boxes sit in a single row, spaced 10 apart, below the family and
        // size row.
        var emphasis = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 10 };
        emphasis.Children.Add(CreateEmphasisBox("EditStyle.IsBold", StyleEditor.StyleEditor_CheckBox_Bold));
        emphasis.Children.Add(CreateEmphasisBox("EditStyle.IsItalic", StyleEditor.StyleEditor_CheckBox_Italic));
        emphasis.Children.Add(CreateEmphasisBox("EditStyle.IsUnderline", StyleEditor.StyleEditor_CheckBox_Underline));
        emphasis.Children.Add(CreateEmphasisBox("EditStyle.IsStrikethrough", StyleEditor.StyleEditor_CheckBox_Strikethrough));
        panel.Children.Add(emphasis);

        return new HeaderedContentControl
        {
            Header = StyleEditor.StyleEditor_Section_Font,
            Content = panel,
        };
    }

    /// <summary>
    /// Creates one check box whose IsChecked follows the given EditStyle path. Bold, italic,
    /// underline and strikethrough differ only in path and caption.
    /// </summary>
    private static CheckBox CreateEmphasisBox(string path, object content)
    {
        var box = new CheckBox { Content = content };
        box.Bind(ToggleButton.IsCheckedProperty, new Binding(path));
        return box;
    }

    /// <summary>
    /// The grid has two rows and four columns: labels in row 0 and buttons in row 1, with each
    /// color keeping one column. Every button passes the EditStyle color as its command parameter,
    /// but its swatch reads a color property named directly on the view model.
    /// </summary>
    private HeaderedContentControl CreateColorsSection()
    {
        var grid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("*,*,*,*"),
            RowDefinitions = new RowDefinitions("*,*"),
        };

        grid.Children.Add(CreateColorLabel(0, StyleEditor.StyleEditor_Label_Primary));
        grid.Children.Add(CreateColorButton(0, "EditStyle.PrimaryColor", "PrimaryColor"));
        grid.Children.Add(CreateColorLabel(1, StyleEditor.StyleEditor_Label_Secondary));
        grid.Children.Add(CreateColorButton(1, "EditStyle.SecondaryColor", "SecondaryColor"));
        grid.Children.Add(CreateColorLabel(2, StyleEditor.StyleEditor_Label_Outline));
        grid.Children.Add(CreateColorButton(2, "EditStyle.OutlineColor", "OutlineColor"));
        grid.Children.Add(CreateColorLabel(3, StyleEditor.StyleEditor_Label_Shadow));
        grid.Children.Add(CreateColorButton(3, "EditStyle.ShadowColor", "ShadowColor"));

        return new HeaderedContentControl
        {
            Header = StyleEditor.StyleEditor_Section_Colors,
            Content = grid,
        };
    }

    /// <summary>
    /// The label is always placed in row 0 and centered over the button in the same column.
    /// </summary>
    private static Label CreateColorLabel(int column, object content)
    {
        var label = new Label
        {
            Content = content,
            HorizontalAlignment = HorizontalAlignment.Center,
        };
        Grid.SetColumn(label, column);
        Grid.SetRow(label, 0);
        return label;
    }

    /// <summary>
    /// Clicking runs the view model's EditColorCommand, with the value at commandParameterPath as
    /// its parameter. The button has no padding and stretches, so its two-row swatch fills the
    /// 40-pixel cell.
    /// </summary>
    private Button CreateColorButton(int column, string commandParameterPath, string colorPath)
    {
        var button = new Button
        {
            Height = 40,
            Padding = new Thickness(0),
            Margin = new Thickness(1),
            HorizontalContentAlignment = HorizontalAlignment.Stretch,
            HorizontalAlignment = HorizontalAlignment.Stretch,
            VerticalAlignment = VerticalAlignment.Stretch,
        };
        Grid.SetColumn(button, column);
        Grid.SetRow(button, 1);
        button.Bind(Button.CommandProperty, new Binding("EditColorCommand"));
        button.Bind(Button.CommandParameterProperty, new Binding(commandParameterPath));

        // The white background sits behind both swatch rows, so any transparency in the converted
        // brush shows over white.
        var swatch = new Grid
        {
            RowDefinitions = new RowDefinitions("*,*"),
            Background = Brushes.White,
        };
        // The two 20-pixel rows bind the same color and differ only in the parameter ("false" or
        // "true") given to ColorConverter.
        swatch.Children.Add(CreateSwatchPanel(0, colorPath, "false"));
        swatch.Children.Add(CreateSwatchPanel(1, colorPath, "true"));
        button.Content = swatch;

        return button;
    }

    /// <summary>
    /// Reads ColorConverter from Resources at build time, so it needs InitializeResources to have
    /// run already. The parameter string reaches the converter unchanged.
    /// </summary>
    private Panel CreateSwatchPanel(int row, string colorPath, string converterParameter)
    {
        var panel = new Panel { Height = 20 };
        Grid.SetRow(panel, row);
        panel.Bind(Panel.BackgroundProperty, new Binding(colorPath)
        {
            Converter = (IValueConverter)Resources["ColorConverter"]!,
            ConverterParameter = converterParameter,
        });
        return panel;
    }

    /// <summary>
    /// The left column holds the margin boxes and the right column the alignment grid. The Auto row
    /// keeps both labels at their natural height above them.
    /// </summary>
    private HeaderedContentControl CreatePositioningSection()
    {
        var grid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("*,*"),
            RowDefinitions = new RowDefinitions("Auto,*"),
            ColumnSpacing = 2,
        };

        var marginsLabel = new Label { Content = StyleEditor.StyleEditor_Label_Margins };
        Grid.SetColumn(marginsLabel, 0);
        Grid.SetRow(marginsLabel, 0);
        grid.Children.Add(marginsLabel);

        // The three margin fields share one row in equal thirds, in order left, right and
        // vertical.
        var margins = new UniformGrid { Columns = 3, ColumnSpacing = 2 };
        Grid.SetColumn(margins, 0);
        Grid.SetRow(margins, 1);
        margins.Children.Add(CreateMarginBox(
            "EditStyle.Margins.Left",
            StyleEditor.StyleEditor_MarginLeft_ToolTip,
            StyleEditor.StyleEditor_Label_MarginLeft));
        margins.Children.Add(CreateMarginBox(
            "EditStyle.Margins.Right",
            StyleEditor.StyleEditor_MarginRight_ToolTip,
            StyleEditor.StyleEditor_Label_MarginRight));
        margins.Children.Add(CreateMarginBox(
            "EditStyle.Margins.Vertical",
            StyleEditor.StyleEditor_MarginVertical_ToolTip,
            StyleEditor.StyleEditor_Label_MarginVertical));
        grid.Children.Add(margins);

        var alignmentLabel = new Label { Content = StyleEditor.StyleEditor_Label_Alignment };
        Grid.SetColumn(alignmentLabel, 1);
        Grid.SetRow(alignmentLabel, 0);
        grid.Children.Add(alignmentLabel);

        // Children fill the 3×3 grid row by row, so 7-8-9 form the top row, 4-5-6 the middle and
        // 1-2-3 the bottom.
        var alignments = new UniformGrid
        {
            Columns = 3,
            Rows = 3,
            ColumnSpacing = 5,
            RowSpacing = 5,
        };
        Grid.SetColumn(alignments, 1);
        Grid.SetRow(alignments, 1);
        alignments.Children.Add(CreateAlignmentButton("7", StyleEditor.StyleEditor_An7_ToolTip));
        alignments.Children.Add(CreateAlignmentButton("8", StyleEditor.StyleEditor_An8_ToolTip));
        alignments.Children.Add(CreateAlignmentButton("9", StyleEditor.StyleEditor_An9_ToolTip));
        alignments.Children.Add(CreateAlignmentButton("4", StyleEditor.StyleEditor_An4_ToolTip));
        alignments.Children.Add(CreateAlignmentButton("5", StyleEditor.StyleEditor_An5_ToolTip));
        alignments.Children.Add(CreateAlignmentButton("6", StyleEditor.StyleEditor_An6_ToolTip));
        alignments.Children.Add(CreateAlignmentButton("1", StyleEditor.StyleEditor_An1_ToolTip));
        alignments.Children.Add(CreateAlignmentButton("2", StyleEditor.StyleEditor_An2_ToolTip));
        alignments.Children.Add(CreateAlignmentButton("3", StyleEditor.StyleEditor_An3_ToolTip));
        grid.Children.Add(alignments);

        return new HeaderedContentControl
        {
            Header = StyleEditor.StyleEditor_Header_Positioning,
            Content = grid,
        };
    }

    /// <summary>
    /// The box takes whole numbers of at least 0, steps by 1 and shows the given tooltip. A
    /// centered caption sits under it, and bottom alignment lines up the three boxes.
    /// </summary>
    private static StackPanel CreateMarginBox(string path, object toolTip, object label)
    {
        var panel = new StackPanel { VerticalAlignment = VerticalAlignment.Bottom };

        var box = new NumberTextBox
        {
            Padding = new Thickness(0),
            FormatString = "0",
            Increment = 1m,
            Minimum = 0m,
            VerticalAlignment = VerticalAlignment.Center,
        };
        box.Bind(NumberTextBox.ValueProperty, new Binding(path));
        ToolTip.SetTip(box, toolTip);
        panel.Children.Add(box);

        panel.Children.Add(new Label
        {
            HorizontalAlignment = HorizontalAlignment.Center,
            Content = label,
        });

        return panel;
    }

    /// <summary>
    /// All nine buttons share the group name "Align", so checking one clears the rest. Each one's
    /// IsChecked comes from EditStyle.Alignment through AlignmentConverter, with its own digit as
    /// parameter. TwoWay lets a checked button send that digit back through the converter.
    /// </summary>
    private RadioButton CreateAlignmentButton(string alignment, object toolTip)
    {
        var button = new RadioButton
        {
            GroupName = "Align",
            Content = alignment,
        };
        ToolTip.SetTip(button, toolTip);
        button.Bind(ToggleButton.IsCheckedProperty, new Binding("EditStyle.Alignment")
        {
            Converter = (IValueConverter)Resources["AlignmentConverter"]!,
            ConverterParameter = alignment,
            Mode = BindingMode.TwoWay,
        });
        return button;
    }

    /// <summary>
    /// Row 0 pairs two labels with decimal boxes for border thickness and shadow distance. Row 1
    /// spans all four columns with the border-style choices.
    /// </summary>
    private HeaderedContentControl CreateDecorationSection()
    {
        var grid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("Auto,*,Auto,*"),
            RowDefinitions = new RowDefinitions("Auto,Auto"),
            RowSpacing = 5,
        };

        var thicknessLabel = new Label
        {
            VerticalAlignment = VerticalAlignment.Center,
            Content = StyleEditor.StyleEditor_Label_BorderThickness,
        };
        Grid.SetColumn(thicknessLabel, 0);
        Grid.SetRow(thicknessLabel, 0);
        grid.Children.Add(thicknessLabel);

        // Values show two decimals, step by 0.10 and cannot go below 0. The shadow box below uses
        // the same limits.
        var thicknessBox = new NumberTextBox
        {
            FormatString = "0.00",
            Increment = 0.10m,
            AllowDecimal = true,
            Minimum = 0m,
        };
        Grid.SetColumn(thicknessBox, 1);
        Grid.SetRow(thicknessBox, 0);
        thicknessBox.Bind(NumberTextBox.ValueProperty, new Binding("EditStyle.BorderThickness"));
        grid.Children.Add(thicknessBox);

        var shadowLabel = new Label
        {
            VerticalAlignment = VerticalAlignment.Center,
            Content = StyleEditor.StyleEditor_Label_ShadowDistance,
        };
        Grid.SetColumn(shadowLabel, 2);
        Grid.SetRow(shadowLabel, 0);
        grid.Children.Add(shadowLabel);

        var shadowBox = new NumberTextBox
        {
            FormatString = "0.00",
            Increment = 0.10m,
            AllowDecimal = true,
            Minimum = 0m,
        };
        Grid.SetColumn(shadowBox, 3);
        Grid.SetRow(shadowBox, 0);
        shadowBox.Bind(NumberTextBox.ValueProperty, new Binding("EditStyle.ShadowDistance"));
        grid.Children.Add(shadowBox);

        // Only the parameters "1", "3" and "4" are offered, and each one is handed to BoxConverter
        // by the button that carries it.
        var borderStyles = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 8 };
        Grid.SetColumn(borderStyles, 0);
        Grid.SetRow(borderStyles, 1);
        Grid.SetColumnSpan(borderStyles, 4);
        borderStyles.Children.Add(CreateBorderStyleButton(
            "1",
            StyleEditor.StyleEditor_BBox1,
            StyleEditor.StyleEditor_BBox1_ToolTip));
        borderStyles.Children.Add(CreateBorderStyleButton(
            "3",
            StyleEditor.StyleEditor_BBox3,
            StyleEditor.StyleEditor_BBox3_ToolTip));
        borderStyles.Children.Add(CreateBorderStyleButton(
            "4",
            StyleEditor.StyleEditor_BBox4,
            StyleEditor.StyleEditor_BBox4_ToolTip));
        grid.Children.Add(borderStyles);

        return new HeaderedContentControl
        {
            Header = StyleEditor.StyleEditor_Header_Decoration,
            Content = grid,
        };
    }

    /// <summary>
    /// The group name "BorderStyle" keeps these buttons apart from the "Align" group, so choosing a
    /// border style does not clear the chosen alignment.
    /// </summary>
    private RadioButton CreateBorderStyleButton(string borderStyle, object content, object toolTip)
    {
        var button = new RadioButton
        {
            GroupName = "BorderStyle",
            Content = content,
        };
        ToolTip.SetTip(button, toolTip);
        // TwoWay lets the checked button write its parameter back through BoxConverter.
        button.Bind(ToggleButton.IsCheckedProperty, new Binding("EditStyle.BorderStyle")
        {
            Converter = (IValueConverter)Resources["BoxConverter"]!,
            ConverterParameter = borderStyle,
            Mode = BindingMode.TwoWay,
        });
        return button;
    }

    /// <summary>
    /// A 2×4 grid pairs a label and a box in each half-row: scale X and Y in row 0, rotation and
    /// spacing in row 1. All four boxes show two decimals.
    /// </summary>
    private static HeaderedContentControl CreateAppearanceSection()
    {
        var grid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("Auto,*,Auto,*"),
            RowDefinitions = new RowDefinitions("*,*"),
            ColumnSpacing = 2,
            RowSpacing = 4,
        };

        grid.Children.Add(CreateAppearanceLabel(0, 0, StyleEditor.StyleEditor_Label_ScaleX));

        // Scale X and the scale Y box below both step by 1.00 and have a floor of 0 but no
        // ceiling.
        var scaleXBox = new NumberTextBox
        {
            Padding = new Thickness(0),
            FormatString = "0.00",
            Increment = 1.00m,
            AllowDecimal = true,
            Minimum = 0m,
        };
        Grid.SetColumn(scaleXBox, 1);
        Grid.SetRow(scaleXBox, 0);
        scaleXBox.Bind(NumberTextBox.ValueProperty, new Binding("EditStyle.ScaleX"));
        grid.Children.Add(scaleXBox);

        grid.Children.Add(CreateAppearanceLabel(2, 0, StyleEditor.StyleEditor_Label_ScaleY));

        var scaleYBox = new NumberTextBox
        {
            Padding = new Thickness(0),
            FormatString = "0.00",
            Increment = 1.00m,
            AllowDecimal = true,
            Minimum = 0m,
        };
        Grid.SetColumn(scaleYBox, 3);
        Grid.SetRow(scaleYBox, 0);
        scaleYBox.Bind(NumberTextBox.ValueProperty, new Binding("EditStyle.ScaleY"));
        grid.Children.Add(scaleYBox);

        grid.Children.Add(CreateAppearanceLabel(0, 1, StyleEditor.StyleEditor_Label_Rotation));

        // Rotation is held between -360 and 360 and steps by 1.00.
        var angleBox = new NumberTextBox
        {
            Padding = new Thickness(0),
            FormatString = "0.00",
            Increment = 1.00m,
            AllowDecimal = true,
            Maximum = 360m,
            Minimum = -360m,
        };
        Grid.SetColumn(angleBox, 1);
        Grid.SetRow(angleBox, 1);
        angleBox.Bind(NumberTextBox.ValueProperty, new Binding("EditStyle.Angle"));
        grid.Children.Add(angleBox);

        grid.Children.Add(CreateAppearanceLabel(2, 1, StyleEditor.StyleEditor_Label_Spacing));

        // Spacing sets neither Minimum nor Maximum, unlike the other appearance boxes, so its
        // range is whatever NumberTextBox allows by default.
        var spacingBox = new NumberTextBox
        {
            FormatString = "0.00",
            Increment = 1.000m,
            AllowDecimal = true,
        };
        Grid.SetColumn(spacingBox, 3);
        Grid.SetRow(spacingBox, 1);
        spacingBox.Bind(NumberTextBox.ValueProperty, new Binding("EditStyle.Spacing"));
        grid.Children.Add(spacingBox);

        return new HeaderedContentControl
        {
            Header = StyleEditor.StyleEditor_Header_Appearance,
            Content = grid,
        };
    }

    /// <summary>
    /// Places a vertically centered caption in the given cell, which sits to the left of the box it
    /// names.
    /// </summary>
    private static Label CreateAppearanceLabel(int column, int row, object content)
    {
        var label = new Label
        {
            VerticalAlignment = VerticalAlignment.Center,
            Content = content,
        };
        Grid.SetColumn(label, column);
        Grid.SetRow(label, row);
        return label;
    }
}
