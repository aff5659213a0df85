/*
 * Templated control that exposes a list of annotation icons and the selected icon as bindable
 * dependency properties. It has no logic of its own, so showing and picking the icons is left to
 * its template. Both properties default to null, and SelectedIcon is not checked against Icons.
 */
using PDFCommon.Utils;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace PDFEditorApp.Controls
{
    public class IconPropertyControl : Control
    {
        public ObservableCollection<AnnotationIcon> Icons
        {
            get => (ObservableCollection<AnnotationIcon>)GetValue(IconsProperty);
            set => SetValue(IconsProperty, value);
        }

        public AnnotationIcon SelectedIcon
        {
            get => (AnnotationIcon)GetValue(SelectedIconProperty);
            set => SetValue(SelectedIconProperty, value);
        }

        public static readonly DependencyProperty IconsProperty =
            DependencyProperty.Register("Icons", typeof(ObservableCollection<AnnotationIcon>), typeof(IconPropertyControl));

        public static readonly DependencyProperty SelectedIconProperty =
            DependencyProperty.Register("SelectedIcon", typeof(AnnotationIcon), typeof(IconPropertyControl));
    }
}
