using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Avalonia.Styling;
using StaticResource = Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension;
using System.Diagnostics.CodeAnalysis;
using System;
using Ameko.Converters;
using Ameko.ViewModels.Dialogs;
using ReactiveUI.Avalonia;

namespace Ameko.Views.Dialogs {
    public partial class StyleEditorDialog : ReactiveWindow<StyleEditorDialogViewModel> {
        /// <summary>
        /// Registers the converters as keyed window resources. They must exist before the XAML
        /// resolves them by key, and the header template below looks up "BorderConverter" by name.
        /// </summary>
        private void InitializeResources() {
            Resources["ColorConverter"] = new StyleColorConverter();
            Resources["AlignmentConverter"] = new StyleAlignmentConverter();
            Resources["BorderBoxConverter"] = new StyleBorderBoxConverter();
            Resources["BorderConverter"] = new HccBorderConverter();

            // Replaces the template of every HeaderedContentControl inside this window, giving
            // each one a bold header over a bordered content area.
            Styles.Add(new Style(x => x.OfType<HeaderedContentControl>()) {
                Setters = {
                    new Setter(TemplatedControl.TemplateProperty,
                        new FuncControlTemplate<HeaderedContentControl>(BuildHeaderedContentTemplate))
                }
            });
        }

        /// <summary>
        /// A fresh visual tree is built for each templated control, so no presenters are shared
        /// between sections.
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
            // The border brush follows the control's Foreground through BorderConverter. If the
            // resource lookup fails, the `as` cast yields null and the binding applies no
            // conversion.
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
    }
}
