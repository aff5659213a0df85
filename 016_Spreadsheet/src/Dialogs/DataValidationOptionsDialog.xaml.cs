/*
 * Code-behind for the data validation options dialog, tied to its view model through a bound flag
 * and to a cell-reference browse. The IsDataAreValid property follows the view model's
 * DataAreValid value, and any change to it closes the window. A browse command snapshots the
 * window's geometry, data context, selected tab and the field that asked, sets the dialog
 * service's browse flags and closes with a false result. StoreState hands that snapshot to the
 * service, and RestoreState applies one back, putting the field text and tab in place once the
 * dispatcher gets to it.
 */
using QuareFen.Wpf.Dialogs;
using System;
using System.Collections.Generic;
using System.Windows;
using Spreadsheet.Controls;

namespace Spreadsheet.Dialogs
{
    public partial class DataValidationOptionsDialog : DialogWindow2, IStatefulDialog
    {
        private CommonBrowseForRefsState stored_state;
        public DataValidationOptionsDialog()
        {
            this.InitializeComponent();

            // A binding with no source reads from the DataContext, so the view model's
            // DataAreValid flag drives IsDataAreValid.
            this.SetBinding(IsDataAreValidProperty, new System.Windows.Data.Binding("DataAreValid"));
        }

        public static readonly DependencyProperty IsDataAreValidProperty =
            DependencyProperty.Register("IsDataAreValid", typeof(bool), typeof(DataValidationOptionsDialog), new FrameworkPropertyMetadata(false, IsDataAreValidChanged));

        public bool IsDataAreValid
        {
            get => (bool)GetValue(IsDataAreValidProperty);
            set => SetValue(IsDataAreValidProperty, value);
        }

        /// <summary>
        /// This runs only when the value actually changes, whether to true or false; with the
        /// default false, a first bound value of false closes nothing.
        /// </summary>
        private static void IsDataAreValidChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DataValidationOptionsDialog).Close();
        }

        private void OkClicked(object sender, RoutedEventArgs e)
        {
        }

        private void BrowseForReference_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // The saved geometry lets the dialog reappear at the same place and size after the
            // cell browse.
            stored_state = new CommonBrowseForRefsState();
            stored_state.WindowRect.Y = Top;
            stored_state.WindowRect.X = Left;
            stored_state.WindowRect.Width = Width;
            stored_state.WindowRect.Height = Height;
            stored_state.Title = Title;
            stored_state.DataContext = DataContext;

            // The command parameter names the field that started the browse; RestoreState uses it
            // to find that same field again.
            stored_state.PrivateData = new Dictionary<string, object> {
                { "SelectedTab", this.tabControl.SelectedIndex },
                { "ControlId", e.Parameter },
            };

            // e.Parameter must be one of the ids BrowseFieldById knows; for any other value it
            // returns null.
            stored_state.FieldText = BrowseFieldById(e.Parameter as string).Text;
            // These flags, together with closing on a false DialogResult, ask the dialog service
            // for a browse in absolute-reference mode.
            Spreadsheet.Services.DialogService.WantsBrowseForArgs = true;
            Spreadsheet.Services.DialogService.BrowseForArgsMode = BrowseForReferenceMode.Absolute;
            DialogResult = false;
        }

        /// <summary>
        /// Returns the snapshot from the last browse, or null if none was taken or it was already
        /// restored.
        /// </summary>
        public object StoreState()
        {
            return this.stored_state;
        }

        internal EditWithBrowseCells BrowseFieldById(string id)
        {
            switch (id)
            {
                case "V1":
                    return this.ValidationCriteria.V1;
                case "V2":
                    return this.ValidationCriteria.V2;
                case "V":
                    return this.ValidationCriteria.V;

                default:
                    return null;
            }
        }
        public bool RestoreState(object state, bool? ret)
        {
            if (state is CommonBrowseForRefsState old_state)
            {
                Top = old_state.WindowRect.Top;
                Left = old_state.WindowRect.Left;
                Width = old_state.WindowRect.Width;
                Height = old_state.WindowRect.Height;
                DataContext = old_state.DataContext;

                // Tab and field text are set later at Normal priority, after the restored
                // DataContext has had a chance to reach the controls.
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate
                {
                    var private_data = old_state.PrivateData;
                    this.tabControl.SelectedIndex = (int)private_data["SelectedTab"];
                    var field = BrowseFieldById(private_data["ControlId"] as string);
                    if (!string.IsNullOrEmpty(old_state.FieldText) && old_state.FieldText[0] == '=') // If it's a formula
                        field.Text = old_state.FieldText;
                    else
                        field.Text = old_state.FieldText;

                    // Clearing the snapshot makes StoreState return null until the next browse.
                    stored_state = null;

                }));

                return true;
            }
            return false;
        }
    }
}
