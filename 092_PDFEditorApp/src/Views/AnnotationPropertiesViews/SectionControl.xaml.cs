/*
 * Defines a user control with two bindable dependency properties: Header, which defaults to an
 * empty string, and Brush, which defaults to null. The code-behind only loads the XAML, so any use
 * of these values happens in the markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PDFEditorApp.Views.AnnotationPropertiesViews
{
    /// <summary>
    /// Interaction logic for SectionControl.xaml
    /// </summary>
    public partial class SectionControl : UserControl
    {
        public string Header
        {
            get { return (string)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        public Brush Brush
        {
            get { return (Brush)GetValue(BrushProperty); }
            set { SetValue(BrushProperty, value); }
        }

        /// <summary>
        /// Registered with SectionControl as the owner type, so each instance keeps its own value.
        /// </summary>
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register(
            "Header", typeof(string), typeof(SectionControl), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty BrushProperty =
            DependencyProperty.Register(
            "Brush", typeof(Brush), typeof(SectionControl), new PropertyMetadata(null));

        public SectionControl()
        {
            InitializeComponent();
        }
    }
}
