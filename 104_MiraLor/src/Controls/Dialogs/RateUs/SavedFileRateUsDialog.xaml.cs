/*
 * A WPF window that implements IDialogWindow through explicit interface members. Each member
 * forwards to the window's own event, property or method of the same name, so a dialog service can
 * drive the window only through the interface.
 */
namespace MiraLor.Controls.Dialogs.RateUs
{
    public partial class SavedFileRateUsDialog : TileWindow, QuareFen.Framework.Wpf.DialogService.IDialogWindow
    {
        public SavedFileRateUsDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Add and remove pass the same delegate to Window.Loaded, so a handler detaches only when
        /// the same instance is removed.
        /// </summary>
        event System.Windows.RoutedEventHandler QuareFen.Framework.Wpf.DialogService.IDialogWindow.Loaded
        {
            add
            {
                this.Loaded += value;
            }

            remove
            {
                this.Loaded -= value;
            }
        }

        /// <summary>
        /// Forwards to Window.Closed, which fires after the window has closed.
        /// </summary>
        event System.EventHandler QuareFen.Framework.Wpf.DialogService.IDialogWindow.Closed
        {
            add
            {
                this.Closed += value;
            }

            remove
            {
                this.Closed -= value;
            }
        }

        /// <summary>
        /// Forwards to Window.Closing; a handler can set Cancel to keep the window open.
        /// </summary>
        event System.ComponentModel.CancelEventHandler QuareFen.Framework.Wpf.DialogService.IDialogWindow.Closing
        {
            add
            {
                this.Closing += value;
            }

            remove
            {
                this.Closing -= value;
            }
        }

        /// <summary>
        /// Through the interface, reads and writes go straight to the window's own Content, so
        /// setting it replaces the visual content.
        /// </summary>
        object QuareFen.Framework.Wpf.DialogService.IDialogWindow.Content
        {
            get
            {
                return this.Content;
            }

            set
            {
                this.Content = value;
            }
        }

        /// <summary>
        /// Setting Owner keeps the dialog above the owner window.
        /// </summary>
        System.Windows.Window QuareFen.Framework.Wpf.DialogService.IDialogWindow.Owner
        {
            get
            {
                return this.Owner;
            }

            set
            {
                this.Owner = value;
            }
        }

        object QuareFen.Framework.Wpf.DialogService.IDialogWindow.DataContext
        {
            get
            {
                return this.DataContext;
            }

            set
            {
                this.DataContext = value;
            }
        }

        System.Windows.Style QuareFen.Framework.Wpf.DialogService.IDialogWindow.Style
        {
            get
            {
                return this.Style;
            }

            set
            {
                this.Style = value;
            }
        }

        void QuareFen.Framework.Wpf.DialogService.IDialogWindow.Close()
        {
            this.Close();
        }

        void QuareFen.Framework.Wpf.DialogService.IDialogWindow.Show()
        {
            this.Show();
        }

        /// <summary>
        /// Returns Window.ShowDialog's result and blocks until the window closes.
        /// </summary>
        bool? QuareFen.Framework.Wpf.DialogService.IDialogWindow.ShowDialog()
        {
            return this.ShowDialog();
        }
    }
}
