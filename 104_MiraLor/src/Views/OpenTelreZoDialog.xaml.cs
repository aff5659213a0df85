/*
 * Exposes the OpenTelreZoDialog window, built on MessageBoxDialog2Base, through the IDialogWindow
 * interface, so a dialog service can show, close, style and own it through one abstraction. Every
 * member is an explicit forwarder to the inherited member with the same name. State such as
 * DataContext or Owner that is set through the interface therefore lands on the window itself.
 */
using QuareFen.Framework.Wpf.DialogService;
using QuareFen.Wpf.Dialogs;
using System.ComponentModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Markup;
using System.Windows.Media.Animation;


namespace MiraLor.Views
{
    /// <summary>
    /// Interaction logic for OpenTelreZoDialog.xaml
    /// </summary>
    public partial class OpenTelreZoDialog : MessageBoxDialog2Base, IDialogWindow
    {
        public OpenTelreZoDialog()
        {
            this.InitializeComponent();
        }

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


        event CancelEventHandler IDialogWindow.Closing
        {
            add { this.Closing += value; }
            remove { this.Closing -= value; }
        }


        object IDialogWindow.Content
        {
            get { return this.Content; }
            set { this.Content = value; }
        }

        /// <summary>
        /// Setting Owner through the interface assigns the window's real Owner, so the ownership
        /// rules of the inherited property apply unchanged.
        /// </summary>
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
        /// Returns exactly what the inherited ShowDialog reports; no result is translated or cached
        /// here.
        /// </summary>
        bool? IDialogWindow.ShowDialog()
        {
            return this.ShowDialog();
        }
    }
}
