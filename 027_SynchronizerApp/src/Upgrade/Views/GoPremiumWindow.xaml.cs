/*
 * Code-behind of the Go Premium window. It implements the dialog service's IDialogWindow
 * explicitly, forwarding each event, property and method to the member of the same name that the
 * window already inherits, so the service can show, own and close it like any dialog.
 */
using System;
using System.Windows;
using MiraLor;
using QuareFen.Framework.Wpf.DialogService;

namespace SynchronizerApp.Upgrade.Views
{
    public partial class GoPremiumWindow : TileWindow, IDialogWindow
    {
        public GoPremiumWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Handlers added through the interface land on the window's own event, so removing the
        /// same delegate through either path detaches it.
        /// </summary>
        event RoutedEventHandler IDialogWindow.Loaded
        {
            add { Loaded += value; }
            remove { Loaded -= value; }
        }
        event EventHandler IDialogWindow.Closed
        {
            add { Closed += value; }
            remove { Closed -= value; }
        }
        event System.ComponentModel.CancelEventHandler IDialogWindow.Closing
        {
            add { Closing += value; }
            remove { Closing -= value; }
        }

        Window IDialogWindow.Owner
        {
            get => Owner;
            set => Owner = value;
        }

        object IDialogWindow.DataContext
        {
            get => DataContext;
            set => DataContext = value;
        }

        Style IDialogWindow.Style
        {
            get => Style;
            set => Style = value;
        }

        void IDialogWindow.Close()
        {
            Close();
        }

        void IDialogWindow.Show()
        {
            Show();
        }

        bool? IDialogWindow.ShowDialog()
        {
            return ShowDialog();
        }
    }
}
