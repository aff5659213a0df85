/*
 * Dialog window that exposes itself through IDialogWindow by explicit members that each forward to
 * the matching inherited Window member. A caller holding only the interface can show it, close it,
 * subscribe to its lifecycle events and set owner, content, data context and style.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using QuareFen.Framework.Wpf.DialogService;
using QuareFen.Wpf.Dialogs;
using MiraLor;
using OfficeSuite;

namespace MiraLor
{
    public partial class QuickSaveDialog : DialogWindow2, QuareFen.Framework.Wpf.DialogService.IDialogWindow
    {
        public QuickSaveDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Explicit implementation, so inside the accessor the simple name Loaded resolves to the
        /// inherited Window event, and handlers land there.
        /// </summary>
        event RoutedEventHandler IDialogWindow.Loaded { add { Loaded += value; } remove { Loaded -= value; } }

        event EventHandler IDialogWindow.Closed { add { Closed += value; } remove { Closed -= value; } }

        event System.ComponentModel.CancelEventHandler IDialogWindow.Closing { add { Closing += value; } remove { Closing -= value; } }

        /// <summary>
        /// Each property reads and writes the Window's own value directly.
        /// </summary>
        object IDialogWindow.Content { get => Content; set => Content = value; }

        Window IDialogWindow.Owner { get => Owner; set => Owner = value; }

        object IDialogWindow.DataContext { get => DataContext; set => DataContext = value; }

        Style IDialogWindow.Style { get => Style; set => Style = value; }

        void IDialogWindow.Close()
        {
            Close();
        }

        void IDialogWindow.Show()
        {
            Show();
        }

        /// <summary>
        /// Returns the Window's modal result unchanged.
        /// </summary>
        bool? IDialogWindow.ShowDialog()
        {
            return ShowDialog();
        }
    }
}
