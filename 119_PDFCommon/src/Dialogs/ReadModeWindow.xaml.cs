/*
 * Shows a PDF in a separate reading window that can be driven through IDialogWindow. Its find and
 * page-navigation handlers do not act on this window. Instead, they run the matching commands
 * against PDFApplication.MainWindow, so paging and searching happen in the main window's view.
 * When this window closes, it also closes every window it owns.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using MiraLor;
using MiraLor.Controls;
using QuareFen.Framework.Wpf.DialogService;
using System.Windows.Input;

namespace PDFCommon.Dialogs
{
    public partial class ReadModeWindow : TileWindow, IDialogWindow
    {
        public ReadModeWindow()
        {
            InitializeComponent();
            // Runs after InitializeComponent, so this height limit replaces any MaxHeight set in
            // the XAML.
            MaximizeOverTheTaskBar();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);

            foreach (Window wnd in OwnedWindows)
            {
                wnd.Close();
            }
        }

        private void MaximizeOverTheTaskBar()
        {
            // MaximumWindowTrackHeight is the largest height the system lets a window be sized to,
            // so the height cap is not the work-area height.
            MaxHeight = SystemParameters.MaximumWindowTrackHeight;
        }

        private void OnFind(object sender, ExecutedRoutedEventArgs e)
        {
            // Passes this window as the command parameter and the main window as the target, so
            // the command is routed from the main window rather than from this one.
            PDFCommands.Find.Execute(this,
                                     PDFApplication.MainWindow);
        }

        private void CanExecuteSearch(object sender, CanExecuteRoutedEventArgs e)
        {
            // Asks the same target, so the find binding here is enabled exactly when the main
            // window can search.
            e.CanExecute =
                PDFCommands.Find.CanExecute(this,
                                            PDFApplication.MainWindow);
        }

        private void CanExecuteNextPage(object sender, CanExecuteRoutedEventArgs e)
        {
            // The page commands follow the same pattern: both the enabled state and the execution
            // come from the main window.
            e.CanExecute =
                NavigationCommands.NextPage.CanExecute(this, PDFApplication.MainWindow);
        }

        protected void CanExecutePreviousPage(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute =
                NavigationCommands.PreviousPage.CanExecute(this, PDFApplication.MainWindow);
        }

        private void OnNextPage(object sender, ExecutedRoutedEventArgs e)
        {
            NavigationCommands.NextPage.Execute(this, PDFApplication.MainWindow);
        }

        private void OnPreviousPage(object sender, ExecutedRoutedEventArgs e)
        {
            NavigationCommands.PreviousPage.Execute(this, PDFApplication.MainWindow);
        }

        private void OnLastPage(object sender, ExecutedRoutedEventArgs e)
        {
            NavigationCommands.LastPage.Execute(this, PDFApplication.MainWindow);
        }

        private void OnFirstPage(object sender, ExecutedRoutedEventArgs e)
        {
            NavigationCommands.FirstPage.Execute(this, PDFApplication.MainWindow);
        }

        #region IDialogWindow Members

        /// <summary>
        /// These explicit members map the IDialogWindow events and properties straight onto the
        /// inherited Window members, so code holding only the interface can show, own and close
        /// this window.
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
            get { return Owner; }
            set { Owner = value; }
        }

        object IDialogWindow.DataContext
        {
            get { return DataContext; }
            set { DataContext = value; }
        }

        Style IDialogWindow.Style { get { return this.Style; } set { this.Style = value; } }

        void IDialogWindow.Close()
        {
            base.Close();
        }

        void IDialogWindow.Show()
        {
            base.Show();
        }

        bool? IDialogWindow.ShowDialog()
        {
            return base.ShowDialog();
        }
        #endregion
    }
}
