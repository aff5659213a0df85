/*
 * Provides the tools dialog window and exposes it to the dialog service through IDialogWindow. The
 * constructor only loads the XAML. Every interface member is an explicit implementation that
 * forwards to the window's own event, property or method, so code holding an IDialogWindow
 * controls the real window.
 */
using QuareFen.Framework.Wpf.DialogService;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;

namespace PDFEditorApp.Views.FileMenu.Home
{
    /// <summary>
    /// Interaction logic for ToolsDialog.xaml
    /// </summary>
    public partial class ToolsDialog : MiraLor.TileWindow, IDialogWindow
    {
        public ToolsDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The add and remove accessors subscribe and unsubscribe the handler directly on the
        /// window's events, so a removal through the interface undoes an earlier subscription made
        /// through it.
        /// </summary>
        event RoutedEventHandler IDialogWindow.Loaded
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
        event EventHandler IDialogWindow.Closed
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
        event System.ComponentModel.CancelEventHandler IDialogWindow.Closing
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
        /// Each property reads and writes straight through to the window and caches nothing.
        /// </summary>
        object IDialogWindow.Content { get => this.Content; set => this.Content = value; }
        Window IDialogWindow.Owner { get => this.Owner; set => this.Owner = value; }
        object IDialogWindow.DataContext { get => this.DataContext; set => this.DataContext = value; }
        Style IDialogWindow.Style { get => this.Style; set => this.Style = value; }

        void IDialogWindow.Close()
        {
            this.Close();
        }

        void IDialogWindow.Show()
        {
            this.Show();
        }

        bool? IDialogWindow.ShowDialog()
        {
            return this.ShowDialog();
        }
    }
}
