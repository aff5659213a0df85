/*
 * Adapts a window dialog so a dialog service can drive it through the IDialogWindow interface.
 * Each interface member is implemented explicitly and simply forwards to the matching inherited
 * window event, property or method, so callers holding the interface get the base window's
 * behavior with no added state.
 */
using QuareFen.Framework.Wpf.DialogService;
using QuareFen.Wpf.Dialogs;
using System;
using System.Windows;

namespace MiraLor.Controls.Dialogs
{
    public class IndeterminateProgressDialog : DialogWindow2, IDialogWindow
    {
        public IndeterminateProgressDialog()
        {
        }

        event RoutedEventHandler IDialogWindow.Loaded
        {
            add => base.Loaded += value;
            remove => base.Loaded -= value;
        }

        event EventHandler IDialogWindow.Closed
        {
            // Closed here is the inherited window event; an explicit interface member cannot be
            // reached by simple name, so this accessor does not call itself.
            add => Closed += value;
            remove => Closed -= value;
        }

        event System.ComponentModel.CancelEventHandler IDialogWindow.Closing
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

        void IDialogWindow.Close() => base.Close();

        void IDialogWindow.Show() => base.Show();

        /// <summary>
        /// Returns the base window's dialog result unchanged.
        /// </summary>
        bool? IDialogWindow.ShowDialog() => base.ShowDialog();
    }
}
