using Fluent;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows;

namespace MiraLor.Controls
{
    /// <summary>
    /// Interaction logic for WidthComboBox.xaml
    /// </summary>
    public partial class WidthComboBox : UserControl
    {
        public WidthComboBox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Uses the preview mouse-down so the popup is dismissed before the list box handles the
        /// click.
        /// </summary>
        private void ListBox_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // send it to this specific code path for dismissing popups
            PopupService.RaiseDismissPopupEvent(sender, DismissPopupMode.Always, DismissPopupReason.Undefined);
        }
    }
}
