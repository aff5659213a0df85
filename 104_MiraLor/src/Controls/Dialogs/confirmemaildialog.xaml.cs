using System.Windows;
using System.Windows.Input;
using QuareFen.BrivoVia;
using QuareFen.Wpf.Windows;
using QuareFen.Wpf.Dialogs;
using System.Windows.Threading;
using System.Windows.Controls;

namespace MiraLor.Controls.Dialogs
{
    /// <summary>
    /// Interaction logic for ConfirmEmailDialog.xaml
    /// </summary>
    public partial class ConfirmEmailDialog : OfficeSuiteWindow
    {
        public ConfirmEmailDialog()
        {
            InitializeComponent();
        }

        private void On_Ok(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a window opened with ShowDialog closes it and makes
            // ShowDialog return true.
            DialogResult = true;
        }

        /// <summary>
        /// Wired only to the title bar's left-button-down, since DragMove requires the left button
        /// to be pressed.
        /// </summary>
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            //allow dragging the window by holding the left mouse button and moving:
            DragMove();
        }
    }
}
