/*
 * Settings window that also serves as an IDialogWindow, so code working through that interface can
 * show, close and configure it. Every interface member is implemented explicitly and forwards to
 * the inherited Window member of the same name, whether it is an event, a property or a show or
 * close method. No behaviour is added on top of the Window's own.
 */
using System;
using System.Windows;
using QuareFen.Framework.Wpf.DialogService;
using QuareFen.Wpf.Dialogs;

namespace Spreadsheet.Dialogs
{
    /// <summary>
    /// Interaction logic for TaldeTraSettingsDialog.xaml
    /// </summary>
    public partial class TaldeTraSettingsDialog : DialogWindow2, QuareFen.Framework.Wpf.DialogService.IDialogWindow
    {
        public TaldeTraSettingsDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Inside an explicit implementation, the bare name Loaded refers to the Window's event and
        /// not to this interface event, so adding and removing handlers forwards to it instead of
        /// recursing.
        /// </summary>
        event RoutedEventHandler QuareFen.Framework.Wpf.DialogService.IDialogWindow.Loaded
        {
            add
            {
                Loaded += value;
            }
            remove
            {
                Loaded -= value;
            }
        }

        event EventHandler QuareFen.Framework.Wpf.DialogService.IDialogWindow.Closed
        {
            add
            {
                Closed += value;
            }

            remove
            {
                Closed -= value;
            }
        }

        event System.ComponentModel.CancelEventHandler QuareFen.Framework.Wpf.DialogService.IDialogWindow.Closing
        {
            add
            {
                Closing += value;
            }

            remove
            {
                Closing -= value;
            }
        }

        /// <summary>
        /// Same forwarding pattern as the events: get and set go straight to the Window property of
        /// the same name.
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

        Window QuareFen.Framework.Wpf.DialogService.IDialogWindow.Owner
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

        Style QuareFen.Framework.Wpf.DialogService.IDialogWindow.Style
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
        /// Returns the Window's own modal result unchanged.
        /// </summary>
        bool? QuareFen.Framework.Wpf.DialogService.IDialogWindow.ShowDialog()
        {
            return this.ShowDialog();
        }
    }
}
