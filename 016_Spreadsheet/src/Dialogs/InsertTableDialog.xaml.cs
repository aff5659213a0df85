/*
 * Asks for a table range, using the same close-to-browse round trip as the other reference
 * dialogs, and puts the earlier selection back if the dialog ends without OK. OldRange holds the
 * range to fall back to. The browse command moves it into the CommonBrowseForRefsState and clears
 * it. RestoreState moves it back and makes the typed range active. OnClosed applies it only on a
 * close that is not OK and only while it is set. CommonBrowseForRefsState, defined here, is the
 * saved-state type the hyperlink, pivot and table dialogs share.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Spreadsheet.Controls;
using Spreadsheet.Services;
using ExcelLibInterop;
using QuareFen.Wpf.Dialogs;

namespace Spreadsheet.Dialogs
{
    /// <summary>
    /// Interaction logic for InsertTableDialog.xaml
    /// </summary>
    public partial class InsertTableDialog : DialogWindow2, IStatefulDialog
    {

        /// <summary>
        /// Range made active again if the dialog closes without OK; null means the selection is
        /// left alone.
        /// </summary>
        public ExcelRange OldRange {get; set;}

        public InsertTableDialog()
        {
            InitializeComponent();
            // OnClosed removes itself, so it runs once per instance.
            Closed += new EventHandler(OnClosed);
        }



        private void OkClicked(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        #region IStatefulDialog implementation

        public bool RestoreState(object state, bool? ret)
        {
            CommonBrowseForRefsState old_state = state as CommonBrowseForRefsState;
            if (old_state != null)
            {
                Top = old_state.WindowRect.Top;
                Left = old_state.WindowRect.Left;
                Width = old_state.WindowRect.Width;
                Height = old_state.WindowRect.Height;
                DataContext = old_state.DataContext;
                OldRange = old_state.OldRange;

                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    string fieldText = old_state.FieldText;
                    if (fieldText.Length > 0 && fieldText[0] == '=')
                    {
                        fieldText = fieldText.Substring(1);
                    }
                    TableRange.Text = fieldText;

                    // when we come back from the browse dialog we need to restore this
                    // specific state in which we want bots to be sent:
                    TableSelection selection = new TableSelection();
                    // The restored text, without its '=', becomes the workbook's active range.
                    ExcelLib.ActiveRange = new ExcelRange(fieldText);

                    stored_state = null;
                }));
                return true;
            }
            return false;
        }

        CommonBrowseForRefsState stored_state = null;
        public object StoreState()
        {
            return stored_state;
        }
        #endregion

        private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            stored_state = new CommonBrowseForRefsState();

            // store outer dialog state
            stored_state.WindowRect.Y = Top;
            stored_state.WindowRect.X = Left;
            stored_state.WindowRect.Width = Width;
            stored_state.WindowRect.Height = Height;
            stored_state.Title = Title;
            stored_state.DataContext = DataContext;

            stored_state.FieldText = TableRange.Text;
            // OldRange is cleared after being saved, so the OnClosed raised by this false close
            // skips resetting the selection; RestoreState puts it back.
            stored_state.OldRange = OldRange;
            OldRange = null;

            // Uses Absolute mode, where the hyperlink and pivot dialogs ask for AbsoluteFull.
            DialogService.BrowseForArgsMode = BrowseForReferenceMode.Absolute;
            DialogService.WantsBrowseForArgs = true;
            DialogResult = false;
        }

        private void DialogWindow_Loaded(object sender, RoutedEventArgs e)
        {
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                TableRange.txtBox.SelectAll();
            }));
        }

        private void OnClosed(object sender, EventArgs e)
        {
            Closed -= new EventHandler(OnClosed);
            // A null DialogResult counts as not accepted, the same as false.
            if (!DialogResult.GetValueOrDefault())
            {
                if (OldRange != null)
                {
                    ExcelLib.ActiveRange = OldRange;
                }
            }
        }
    }

    /// <summary>
    /// State saved from a dialog before it closes to browse for a reference; PrivateData carries
    /// each dialog's own entries, and only the table dialog uses OldRange.
    /// </summary>
    class CommonBrowseForRefsState
    {
        internal Rect WindowRect;
        internal string Title;
        internal string FieldText;
        internal object DataContext;
        internal ExcelRange OldRange;
        internal Dictionary<string, object> PrivateData = new Dictionary<string, object>();
    }
}
