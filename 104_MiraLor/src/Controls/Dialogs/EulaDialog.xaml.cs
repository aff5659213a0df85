/*
 * Lets the EULA window serve as a dialog-service window: each IDialogWindow member is implemented
 * explicitly and forwarded to the matching inherited window member, so the service can show, own,
 * style and close it through the interface alone.
 */
using QuareFen.Framework.Wpf.DialogService;
using System.ComponentModel;
using System.Windows;

namespace MiraLor.Controls.Dialogs
{
    public partial class EulaDialog : TileWindow, IDialogWindow
    {
        public EulaDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Explicit implementations are reachable only through an IDialogWindow reference; code
        /// using the class directly gets the inherited members.
        /// </summary>
        event RoutedEventHandler IDialogWindow.Loaded
        {
            add => base.Loaded += value;
            remove => base.Loaded -= value;
        }

        event System.EventHandler IDialogWindow.Closed
        {
            add => Closed += value;
            remove => Closed -= value;
        }

        event CancelEventHandler IDialogWindow.Closing
        {
            add => base.Closing += value;
            remove => base.Closing -= value;
        }

        object IDialogWindow.Content
        {
            get => base.Content;
            set => base.Content = value;
        }

        Window IDialogWindow.Owner
        {
            get => base.Owner;
            set => base.Owner = value;
        }

        object IDialogWindow.DataContext
        {
            get => base.DataContext;
            set => base.DataContext = value;
        }

        Style IDialogWindow.Style
        {
            get => base.Style;
            set => base.Style = value;
        }

        void IDialogWindow.Close()
        {
            base.Close();
        }

        void IDialogWindow.Show()
        {
            base.Show();
        }

        /// <summary>
        /// Modal display; the nullable result comes straight from the window's own ShowDialog.
        /// </summary>
        bool? IDialogWindow.ShowDialog()
        {
            return base.ShowDialog();
        }
    }
}
