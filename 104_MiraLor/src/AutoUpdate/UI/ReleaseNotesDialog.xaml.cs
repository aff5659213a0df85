/*
 * WPF release-notes window that also implements IDialogWindow, so a dialog service can show, close
 * and style it through the interface alone. Each interface member is implemented explicitly and
 * forwards straight to the window's own event, property or method, adding no behaviour.
 */
using QuareFen.Framework.Wpf;
using QuareFen.Framework.Wpf.DialogService;
using System.Windows;

namespace MiraLor.AutoUpdate.UI
{
    /// <summary>
    /// Interaction logic for ReleaseNotesDialog.xaml
    /// </summary>
    public partial class ReleaseNotesDialog : TileWindow, IDialogWindow
    {
        public ReleaseNotesDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Explicit implementation avoids a clash with Window's own Loaded. Handlers are attached
        /// to and detached from the window's event, so each add needs a matching remove.
        /// </summary>
        event RoutedEventHandler IDialogWindow.Loaded
        {
            add { this.Loaded += value; }
            remove { this.Loaded -= value; }
        }

        event EventHandler IDialogWindow.Closed
        {
            add { this.Closed += value; }
            remove { this.Closed -= value; }
        }

        event System.ComponentModel.CancelEventHandler IDialogWindow.Closing
        {
            add { this.Closing += value; }
            remove { this.Closing -= value; }
        }

        object IDialogWindow.Content
        {
            get { return this.Content; }
            set { this.Content = value; }
        }

        Window IDialogWindow.Owner
        {
            get { return this.Owner; }
            set { this.Owner = value; }
        }

        object IDialogWindow.DataContext
        {
            get { return this.DataContext; }
            set { this.DataContext = value; }
        }

        Style IDialogWindow.Style
        {
            get { return this.Style; }
            set { this.Style = value; }
        }

        void IDialogWindow.Close()
        {
            this.Close();
        }

        void IDialogWindow.Show()
        {
            this.Show();
        }

        /// <summary>
        /// Returns the window's own nullable result, which is null, true or false depending on how
        /// the window was closed.
        /// </summary>
        bool? IDialogWindow.ShowDialog()
        {
            return this.ShowDialog();
        }
    }
}
