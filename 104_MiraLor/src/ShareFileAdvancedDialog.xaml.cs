/*
 * Dialog window that implements IDialogWindow explicitly, forwarding every interface event,
 * property and method to the identically named inherited Window member. This lets code written
 * against the interface open the dialog modally or modelessly, close it, observe Loaded, Closing
 * and Closed, and set its owner, content, data context and style without depending on this
 * concrete class.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using QuareFen.Framework.Wpf.DialogService;
using QuareFen.Wpf.Dialogs;

namespace MiraLor
{
    /// <summary>
    /// Interaction logic for ShareFileAdvancedDialog.xaml
    /// </summary>
    public partial class ShareFileAdvancedDialog : DialogWindow2, IDialogWindow
    {
        public ShareFileAdvancedDialog()
        {
            this.InitializeComponent();
        }

        #region IDialogWindow implementation

        /// <summary>
        /// Because the event is implemented explicitly, the simple name refers to the Window event,
        /// so subscribing through the interface attaches to the real Loaded.
        /// </summary>
        event RoutedEventHandler IDialogWindow.Loaded { add { Loaded += value; } remove { Loaded -= value; } }

        event EventHandler IDialogWindow.Closed { add { Closed += value; } remove { Closed -= value; } }

        event System.ComponentModel.CancelEventHandler IDialogWindow.Closing { add { Closing += value; } remove { Closing -= value; } }

        /// <summary>
        /// Plain pass-throughs: the interface keeps no values of its own.
        /// </summary>
        object IDialogWindow.Content { get => Content; set => Content = value; }

        Window IDialogWindow.Owner { get => Owner; set => Owner = value; }

        object IDialogWindow.DataContext { get => DataContext; set => DataContext = value; }

        Style IDialogWindow.Style { get => Style; set => Style = value; }

        /// <summary>
        /// Each interface method calls the same-named Window method.
        /// </summary>
        void IDialogWindow.Close()
        {
            Close();
        }

        void IDialogWindow.Show()
        {
            Show();
        }

        /// <summary>
        /// Hands back the nullable result of the modal loop as is.
        /// </summary>
        bool? IDialogWindow.ShowDialog()
        {
            return ShowDialog();
        }

        #endregion
    }
}
