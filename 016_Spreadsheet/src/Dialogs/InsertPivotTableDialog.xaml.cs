/*
 * Collects a pivot table's source range and destination, and checks them before accepting. Either
 * range field can start a reference browse; the command parameter names which field does. That
 * name is saved in a CommonBrowseForRefsState together with both fields' text, the existing-sheet
 * choice and the window geometry. The command then sets the DialogService browse flags and closes
 * with false. RestoreState reapplies all of it and writes the returned text into the field that
 * started the browse, which BrowseFieldById finds from the saved name.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Ribbon;
using System.Windows.Input;
using System.Windows.Threading;
using QuareFen.Wpf.Dialogs;
using Spreadsheet.Controls;
using Spreadsheet.Services;
using ExcelLibInterop;

namespace Spreadsheet.Dialogs
{
    /// <summary>
    /// Interaction logic for InsertPivotTableDialog.xaml
    /// </summary>
    public partial class InsertPivotTableDialog : DialogWindow2, IStatefulDialog
    {
        public InsertPivotTableDialog()
        {
            InitializeComponent();
        }

        private void OkClicked(object sender, RoutedEventArgs e)
        { 
            // A valid source address is rewritten to its absolute full form before the checks; any
            // other text goes on to them as typed.
            ExcelLibInterop.ExcelRange sourceDataRange = new ExcelLibInterop.ExcelRange(this.SourceData.Text);
            string sourceDataString = this.SourceData.Text;
            if (sourceDataRange.IsValidAddress(this.SourceData.Text))
            {
                sourceDataString = sourceDataRange.AbsoluteFullAddress;
            }

            // Checks run in order: data range valid, then labels present, then destination; the
            // first failure shows its message and returns, leaving the dialog open.
            if (!ExcelLib.IsValidPivotDataRange(sourceDataString))
            {
                MiraLor.GaldeTix.Show(OfficeSuite.Localization.Resources.OfficeStrings.Err_PivotDataRangeIsNotvalid, QuareFen.Localization.Resources.InternationalStrings.SheetsApplicationName);
                return;
            }

            if (!ExcelLib.CanInsertPivotOnRange(sourceDataString))
            {
                MiraLor.GaldeTix.Show(OfficeSuite.Localization.Resources.OfficeStrings.Err_PivotDataRangeMissingLabels, QuareFen.Localization.Resources.InternationalStrings.SheetsApplicationName);
                return;
            }

            // The destination is only checked while its field is enabled.
            if (this.PivotDestinationRange.IsEnabled)
            {
                if (!ExcelLib.IsValidPivotDestRange(this.PivotDestinationRange.Text))
                {
                    MiraLor.GaldeTix.Show(OfficeSuite.Localization.Resources.OfficeStrings.Err_WrongPivotDestRange, QuareFen.Localization.Resources.InternationalStrings.SheetsApplicationName);
                    return;
                }
            }

            DialogResult = true;
        }

        #region IStatefulDialog implementation

        /// <summary>
        /// Returns false for any other state type; otherwise restores window geometry, DataContext
        /// and which field was browsing, then both fields and the destination choice.
        /// </summary>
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
                // The browsing field's name goes back into active_edit_name right away; the
                // deferred callback below looks the control up by it.
                active_edit_name = old_state.PrivateData["Control"] as string;

                Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                {
                    string fieldText = old_state.FieldText;
                    // A leading '=' is stripped, e.g. "=Sheet1!$A$1:$D$20" becomes
                    // "Sheet1!$A$1:$D$20".
                    if (fieldText.Length > 0 && fieldText[0] == '=')
                    {
                        fieldText = fieldText.Substring(1);
                    }
                    // The other field and the destination choice come back too, so OK inserts what was set.
                    SourceData.Text = old_state.PrivateData["SourceData"] as string;
                    PivotDestinationRange.Text = old_state.PrivateData["PivotDestinationRange"] as string;
                    existingSheet.IsChecked = old_state.PrivateData["ExistingSheet"] as bool?;
                    // Written after both fields are restored, so the browsed field ends up with
                    // FieldText rather than its saved PrivateData copy.
                    BrowseFieldById(active_edit_name).Text = fieldText;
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

        /// <summary>
        /// Maps "PivotDestinationRange" and "SourceData" to their controls and any other id to
        /// null, so command parameters need to use exactly these names.
        /// </summary>
        internal EditWithBrowseCells BrowseFieldById(string id)
        {
            switch (id)
            {
                case "PivotDestinationRange":
                    return PivotDestinationRange;

                case "SourceData":
                    return SourceData;

                default:
                    return null;
            }
        }

        #endregion

        private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The command parameter is expected to be one of the names BrowseFieldById knows.
            active_edit_name = e.Parameter as string;

            stored_state = new CommonBrowseForRefsState();
            // PrivateData is created along with the state object, so entries are added directly;
            // each browse builds a new state, so the keys never collide.
            stored_state.PrivateData.Add("Control", active_edit_name);

            // store outer dialog state
            stored_state.WindowRect.Y = Top;
            stored_state.WindowRect.X = Left;
            stored_state.WindowRect.Width = Width;
            stored_state.WindowRect.Height = Height;
            stored_state.Title = Title;
            stored_state.DataContext = DataContext;

            stored_state.FieldText = BrowseFieldById(active_edit_name).Text;
            stored_state.PrivateData.Add("SourceData", SourceData.Text);
            stored_state.PrivateData.Add("PivotDestinationRange", PivotDestinationRange.Text);
            // IsChecked is a bool?, stored boxed and read back in RestoreState with as bool?.
            stored_state.PrivateData.Add("ExistingSheet", existingSheet.IsChecked);

            DialogService.BrowseForArgsMode = BrowseForReferenceMode.AbsoluteFull;
            DialogService.WantsBrowseForArgs = true;
            DialogResult = false;
        }

        private void DialogWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Selecting all of the source text is queued on the dispatcher rather than done inside
            // the Loaded handler itself.
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                SourceData.txtBox.SelectAll();
            }));
        }

        /// <summary>
        /// Name of the field that last started a browse, set by the command and by RestoreState.
        /// </summary>
        string active_edit_name;

    }
}
