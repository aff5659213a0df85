/*
 * Lets a dialog service drive this WPF window through IDialogWindow. Each explicit interface
 * member forwards to the window's own event, property or method of the same name. Callers holding
 * only the interface can set the owner, data context and style, subscribe to Loaded, Closing and
 * Closed, and show the window modal or modeless.
 */
using System;
using QuareFen.Framework.Wpf.DialogService;
using QuareFen.Wpf.Dialogs;

namespace SynchronizerApp.Views
{
    public partial class MoveRootFolderWindow : DialogWindow, IDialogWindow
    {
        public MoveRootFolderWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Both add and remove forward to the same window event, so unsubscribing through the
        /// interface detaches the handler that was attached through it.
        /// </summary>
        event System.Windows.RoutedEventHandler IDialogWindow.Loaded
        {
            add => this.Loaded += value;
            remove => this.Loaded -= value;
        }

        event EventHandler IDialogWindow.Closed
        {
            add => this.Closed += value;
            remove => this.Closed -= value;
        }

        event System.ComponentModel.CancelEventHandler IDialogWindow.Closing
        {
            add => this.Closing += value;
            remove => this.Closing -= value;
        }

        System.Windows.Window IDialogWindow.Owner
        {
            get => this.Owner;
            set => this.Owner = value;
        }

        object IDialogWindow.DataContext
        {
            get => this.DataContext;
            set => this.DataContext = value;
        }

        System.Windows.Style IDialogWindow.Style
        {
            get => this.Style;
            set => this.Style = value;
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
        /// Passes through the nullable result of Window.ShowDialog, which blocks until the window
        /// closes.
        /// </summary>
        bool? IDialogWindow.ShowDialog()
        {
            return this.ShowDialog();
        }
    }
}
