/*
 * A dialog window for the platform warning that implements IDialogWindow explicitly, so a dialog
 * service that sees only the interface can drive it. Each event, property and method of the
 * interface forwards to the member of the same name inherited from DialogWindow2, so hooking
 * Loaded or setting Owner through the interface acts on the window itself.
 */
using System.ComponentModel;
using System.Windows;
using QuareFen.Framework.Wpf.DialogService;
using QuareFen.Wpf.Dialogs;

namespace MiraLor.Controls.Dialogs.PlatformWarning
{
    /// <summary>
    /// Interaction logic for PlatformWarningDialog.xaml
    /// </summary>
    public partial class PlatformWarningDialog : DialogWindow2, IDialogWindow
    {
        public PlatformWarningDialog()
        {
            InitializeComponent();
        }

        event RoutedEventHandler IDialogWindow.Loaded
        {
            add { Loaded += value; }
            remove { Loaded -= value; }
        }

        event System.EventHandler IDialogWindow.Closed
        {
            add { Closed += value; }
            remove { Closed -= value; }
        }

        event CancelEventHandler IDialogWindow.Closing
        {
            add { Closing += value; }
            remove { Closing -= value; }
        }

        object IDialogWindow.Content
        {
            get { return Content; }
            set { Content = value; }
        }

        Window IDialogWindow.Owner
        {
            get { return Owner; }
            set { Owner = value; }
        }

        object IDialogWindow.DataContext
        {
            get { return DataContext; }
            set { DataContext = value; }
        }

        Style IDialogWindow.Style
        {
            get { return Style; }
            set { Style = value; }
        }

        void IDialogWindow.Close()
        {
            Close();
        }

        void IDialogWindow.Show()
        {
            Show();
        }

        /// <summary>
        /// base.ShowDialog calls the inherited modal method instead of this explicit implementation
        /// and passes its nullable result back to the dialog service.
        /// </summary>
        bool? IDialogWindow.ShowDialog()
        {
            return base.ShowDialog();
        }
    }
}
