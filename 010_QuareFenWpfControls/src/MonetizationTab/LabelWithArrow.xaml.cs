/*
 * Code-behind for a XAML user control showing a label. It loads its markup and declares two
 * bindable properties for that markup to use: the label's background brush and its text.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace QuareFen.Wpf.Controls.MonetizationTab
{
    /// <summary>
    /// Interaction logic for LabelWithArrow.xaml
    /// </summary>
    public partial class LabelWithArrow : UserControl
    {
        public LabelWithArrow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Defaults to a transparent brush, so an unset background lets whatever lies behind the
        /// control show through.
        /// </summary>
        public static readonly DependencyProperty LabelBackgroundProperty =
            DependencyProperty.Register("LabelBackground", typeof(Brush), typeof(LabelWithArrow),
            new PropertyMetadata(Brushes.Transparent));

        public Brush LabelBackground
        {
            get { return (Brush)GetValue(LabelBackgroundProperty); }
            set { SetValue(LabelBackgroundProperty, value); }
        }

        // Using a DependencyProperty as the backing store for LabelText.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty LabelTextProperty =
            DependencyProperty.Register("LabelText", typeof(string), typeof(LabelWithArrow), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Defaults to an empty string rather than null, so the label renders blank until text is
        /// set.
        /// </summary>
        public string LabelText
        {
            get { return (string)GetValue(LabelTextProperty); }
            set { SetValue(LabelTextProperty, value); }
        }
    }
}
