/*
 * Lets the user enter a hyperlink, and can close itself so a cell reference can be picked
 * elsewhere, then come back as it was. The browse command saves window geometry, DataContext, the
 * selected tab and the cell-address text into a CommonBrowseForRefsState. It then sets the
 * DialogService browse flags and closes with false. StoreState hands that saved state out, and
 * RestoreState takes it back and reapplies it. OK and Cancel only set DialogResult.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Spreadsheet.Controls;
using Spreadsheet.Services;
using QuareFen.Wpf.Dialogs;
using QuareFen.Wpf.Controls;

namespace Spreadsheet.Dialogs
{
    /// <summary>
    /// Interaction logic for InsertHyperlinkDialog.xaml
    /// </summary>
    public partial class InsertHyperlinkDialog : DialogWindow2, IStatefulDialog
    {
        public InsertHyperlinkDialog()
        {
            InitializeComponent();
        }

        private void OkClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        /// <summary>
        /// Holds the saved state between the browse command and RestoreState; it is null before any
        /// browse and again once a restore has run.
        /// </summary>
        private CommonBrowseForRefsState stored_state = null;
        public object StoreState()
        {
            return stored_state;
        }

        public bool RestoreState(object state, bool? ret)
        {
            CommonBrowseForRefsState old_state = state as CommonBrowseForRefsState;
            if (old_state != null)
            {
                // restore outer dialog states
                Top = old_state.WindowRect.Top;
                Left = old_state.WindowRect.Left;
                Width = old_state.WindowRect.Width;
                Height = old_state.WindowRect.Height;
                DataContext = old_state.DataContext;

                // The tab and the text box are set from a deferred dispatcher callback, so they
                // change after RestoreState returns rather than during it.
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    // select proper tab
                    tab.SelectedIndex = (int)old_state.PrivateData["SelectedTab"];
                    // update the field text                    
                    string newFieldText = old_state.FieldText;
                    // A leading '=' is dropped so the address box holds a bare reference, e.g.
                    // "=Sheet1!$B$2" becomes "Sheet1!$B$2"; null or empty text is assigned
                    // unchanged.
                    if (!String.IsNullOrEmpty(newFieldText) && newFieldText[0] == '=')
                    {
                        newFieldText = newFieldText.Remove(0, 1);
                    }
                    RefLink.xCellAddress.Text = newFieldText;

                    stored_state = null;
                }));
                return true;
            }
            return false;
        }

        private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // A new state object is built on each browse; WindowRect is a Rect struct held in a
            // field, so its X, Y, Width and Height can be set in place below.
            stored_state = new CommonBrowseForRefsState();

            // store outer dialog state
            stored_state.WindowRect.Y = Top;
            stored_state.WindowRect.X = Left;
            stored_state.WindowRect.Width = Width;
            stored_state.WindowRect.Height = Height;
            stored_state.Title = Title;
            stored_state.DataContext = DataContext;

            // The selected tab goes into a fresh dictionary that replaces the one the state object
            // creates; RestoreState casts this entry straight back to int.
            Dictionary<string, object> priv = new Dictionary<string, object>();
            priv.Add("SelectedTab", tab.SelectedIndex);
            stored_state.PrivateData = priv;

            stored_state.FieldText = RefLink.xCellAddress.Text;

            // The browse request is expressed only through these two DialogService settings
            // together with the false result.
            DialogService.BrowseForArgsMode = BrowseForReferenceMode.AbsoluteFull;
            DialogService.WantsBrowseForArgs = true;
            DialogResult = false;
        }

        private void CancelClick(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
