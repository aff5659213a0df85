/*
 * A find-and-replace window. While it is open, it sets the static IsOpen flag and raises a global
 * event that stops the main view from taking focus on a sheet change. Closing clears the flag,
 * raises the event with false, and queues a focus call to the main window. The collapsed state of
 * the search options is static, so it carries over between instances. IsReplace switches between
 * the find tab (index 0) and the replace tab (index 1).
 */
using ExcelLibInterop;
using QuareFen.Wpf.Dialogs;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Spreadsheet.Dialogs
{
    /// <summary>
    /// Interaction logic for FindAndReplaceDialog.xaml
    /// </summary>
    public partial class FindAndReplaceDialog : DialogWindow2, INotifyPropertyChanged
    {
        /// <summary>
        /// Static, so every instance shares it and a reopened dialog keeps the last state.
        /// </summary>
        private static bool isSearchOptionsCollapsed = false;
        private bool isReplace = false;

        internal static bool IsOpen { get; private set; }

        public FindAndReplaceDialog()
        {
            InitializeComponent();

            // Set when the window is constructed, not when it is shown.
            IsOpen = true;
            EventSources.GlobalControlEvents.OnMainViewForbidTakingFocusOnSheetChange(this, new EventSources.BooleanEventArgs(true));
            Closed += FindAndReplaceDialog_Closed;
        }

        private void FindAndReplaceDialog_Closed(object sender, EventArgs e)
        {
            IsOpen = false;
            EventSources.GlobalControlEvents.OnMainViewForbidTakingFocusOnSheetChange(this, new EventSources.BooleanEventArgs(false));

            // Moving MainWindow.Focus() here helped fix a double click issue after closing this dialog
            // (that is: MainWindow does not respond to the first click, only to the second, after this dialog is closed)
            Dispatcher.BeginInvoke(() =>
            {
                // The null-conditionals make the queued call do nothing when there is no
                // application or main window.
                Application.Current?.MainWindow?.Focus();
            }); 
        }

        public bool IsSearchOptionsCollapsed
        {
            get { return isSearchOptionsCollapsed; }
            set
            {
                if (value != isSearchOptionsCollapsed)
                {
                    isSearchOptionsCollapsed = value;
                    RaisePropertyChanged("IsSearchOptionsCollapsed");
                }
            }
        }

        public bool IsReplace
        {
            get { return isReplace; }
            // Raises no notification, and always writes the tab index, even when the value is
            // unchanged.
            internal set
            {
                isReplace = value;
                tabControl.SelectedIndex = isReplace ? 1 : 0;
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Closing runs FindAndReplaceDialog_Closed, which clears IsOpen.
            Close();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string name)
        {
            // The local copy keeps an unsubscribe between the check and the call from invoking
            // null.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
