/*
 * Declares a user control whose content comes from its XAML and adds ControlsMargin, a Thickness
 * dependency property that defaults to zero on every side and can be set or bound by a parent.
 */
using System.Windows;
using System.Windows.Controls;

namespace Spreadsheet.Controls
{
    public partial class PrintSettingsControl : UserControl
    {
        public static readonly DependencyProperty ControlsMarginProperty =
            DependencyProperty.Register("ControlsMargin", typeof(Thickness), typeof(PrintSettingsControl), new PropertyMetadata(new Thickness()));

        public PrintSettingsControl()
        {
            InitializeComponent();
        }

        public Thickness ControlsMargin
        {
            get { return (Thickness)GetValue(ControlsMarginProperty); }
            set { SetValue(ControlsMarginProperty, value); }
        }
    }
}
