using QuareFen.Wpf.Dialogs;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Spreadsheet.Dialogs
{
    /// <summary>
    /// Interaction logic for ConditionalRulesManagerDialog.xaml
    /// </summary>
    public partial class ConditionalRulesManagerDialog : DialogWindow2, IStatefulDialog
    {
        /// <summary>
        /// Filled just before this dialog closes for a browse or editor sub-dialog, handed out by
        /// StoreState and cleared once RestoreState has reselected the row.
        /// </summary>
        private CommonBrowseForRefsState stored_state;

        public ConditionalRulesManagerDialog()
        {
            InitializeComponent();
            Closed += ConditionalRulesManagerDialog_Closed;
            DataContextChanged += ConditionalRulesManagerDialog_DataContextChanged;
        }

        private void ConditionalRulesManagerDialog_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        private void ConditionalRulesManagerDialog_Closed(object sender, System.EventArgs e)
        {
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            // The instance that closes with OK (a rebuilt one after New Rule..., Edit Rule... or a browse) applies the rules.
            (DataContext as ViewModels.Dialogs.ConditionalRulesManagerDialogViewModel).Apply();
            (DataContext as ViewModels.Dialogs.ConditionalRulesManagerDialogViewModel).Shutdown();
        }

        /// <summary>
        /// ret is the sub-dialog's result; the edited rule data is copied back only when it is true
        /// and an editor context was stored.
        /// </summary>
        private void InternalRestoreState(CommonBrowseForRefsState old_state, bool? ret)
        {
            // called after returning from the BrowseFor-dialog, so restore the old values and state of the dialog
            Top = old_state.WindowRect.Top;
            Left = old_state.WindowRect.Left;
            Width = old_state.WindowRect.Width;
            Height = old_state.WindowRect.Height;
            DataContext = old_state.DataContext;

            var selected_item = old_state.PrivateData["SelectedItem"] as Spreadsheet.ViewModels.Dialogs.CondtionalFormatRule;

            // uint.MaxValue marks a rule created by NewRule_ButtonClick; it is not written back
            // and the stored selection is dropped, so nothing is reselected.
            if (selected_item != null && selected_item.RuleId != uint.MaxValue) // if this is a new rule we will not restore this properties
            {
                if (old_state.PrivateData.TryGetValue("IsEditingRule", out object rule) && (bool)rule
                        && ret.HasValue && ret.Value)
                {
                    var edit_dialog_data_context = old_state.PrivateData["EditorDialogContext"] as Spreadsheet.ViewModels.Dialogs.EditConditionalRuleDialogViewModel;
                    var edited_data = edit_dialog_data_context.CFData;

                    selected_item.Data = edited_data;
                }
                // FieldText holds the range the user picked, or the range captured before leaving,
                // and replaces the rule's range.
                selected_item.Range = old_state.FieldText;
            }
            else
            {
                // A new rule that its editor confirmed joins the list (it goes to the workbook with the manager's OK).
                if (selected_item != null && ret == true)
                {
                    (DataContext as Spreadsheet.ViewModels.Dialogs.ConditionalRulesManagerDialogViewModel)?.Add(selected_item);
                }
                old_state.PrivateData["SelectedItem"] = null;
            }
        }

        /// <summary>
        /// A fresh state object is built on each call, so PrivateData starts empty and Add of
        /// "SelectedItem" cannot collide.
        /// </summary>
        private void InternalStoreState()
        {
            // store values to be restored after the sub-dialog exits
            stored_state = new CommonBrowseForRefsState();
            stored_state.WindowRect.Y = Top;
            stored_state.WindowRect.X = Left;
            stored_state.WindowRect.Width = Width;
            stored_state.WindowRect.Height = Height;
            stored_state.Title = Title;
            stored_state.DataContext = DataContext;

            var selected_item = the_grid.SelectedItem as Spreadsheet.ViewModels.Dialogs.CondtionalFormatRule;

            // Null when no row is selected, so RestoreState then restores an empty range.
            stored_state.FieldText = selected_item?.Range;

            stored_state.PrivateData.Add("SelectedItem", selected_item);
        }

        /// <summary>
        /// Closing with false while WantsBrowseForArgs is set lets the dialog service treat this as
        /// a request to pick cells instead of a cancel.
        /// </summary>
        private void BrowseForReference_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            InternalStoreState();
            Spreadsheet.Services.DialogService.WantsBrowseForArgs = true;
            DialogResult = false;
        }

        private void EditWithBrowseCells_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // This is needed to make the focus on the ListBoxItem when the click went on EditWithBrowseCells
            // (it's a direct child of ListBoxItem but the outer Border did not take the focus away from its parent)
            var item = (e.OriginalSource as FrameworkElement).FindParent<ListViewItem>(false);

            if (item != null)
            {
                item.IsSelected = true;
            }
        }

        public object StoreState()
        {
            return this.stored_state;
        }

        public bool RestoreState(object state, bool? ret)
        {
            if (state is CommonBrowseForRefsState old_state)
            {
                InternalRestoreState(old_state, ret);

                // Deferred so the selection is set after the restored DataContext has repopulated
                // the grid; setting it at once could target items not yet present.
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate
                {
                    the_grid.SelectedItem = old_state.PrivateData["SelectedItem"];

                    stored_state = null;

                }));

                return true;
            }
            return false;
        }

        private void EditRule_ButtonClick(object sender, RoutedEventArgs e)
        {
            // 1) Create the editor window
            var edit_dialog = new EditConditionalRuleDialog();
            var previous_rule = the_grid.SelectedItem as Spreadsheet.ViewModels.Dialogs.CondtionalFormatRule;
            // The rule data is cloned so that cancelling the editor leaves the listed rule
            // unchanged; the clone replaces Data only on a true result. This throws if no row is
            // selected.
            var edit_dialog_data_context = new Spreadsheet.ViewModels.Dialogs.EditConditionalRuleDialogViewModel(previous_rule.Data.Clone(), false);
            edit_dialog.DataContext = edit_dialog_data_context;

            // 3) Bind commands on the editor window
            edit_dialog_data_context.SetupCommandBindings(edit_dialog.CommandBindings);

            InternalStoreState(); // The dialog is about to be swapped with a browse for arg
            // Must follow InternalStoreState, which creates the state object these keys are added
            // to.
            this.stored_state.PrivateData.Add("IsEditingRule", true); // initialized because we use this private data in the next functions
            this.stored_state.PrivateData.Add("EditorDialogContext", edit_dialog_data_context); // initialized because we use this private data in the next functions

            // show dialog
            Spreadsheet.Services.DialogService.ShowChilDialogAndHideCurrent(edit_dialog, this);
        }

        private void NewRule_ButtonClick(object sender, RoutedEventArgs e)
        {
            var edit_dialog = new EditConditionalRuleDialog();
            // uint.MaxValue is the new-rule marker checked in InternalRestoreState.
            var rule = new Spreadsheet.ViewModels.Dialogs.CondtionalFormatRule(uint.MaxValue);
            rule.Data = new ExcelLibInterop.ConditionalFormatData
            {
                RuleType = ExcelLibInterop.ECFRuleType.Rule_Cell_Is
            };
            rule.Data.OperatorType = ExcelLibInterop.ECFOperator.Any;
            rule.Data.Format = new ExcelLibInterop.Format
            {
                Pattern = new ExcelLibInterop.Pattern { ForeColor = (Application.Current.Resources["InvariantSetCellBackgroundBrush"] as SolidColorBrush).Color, Type = ExcelLibInterop.EPatternType.xlPatternSolid }
            };

            var edit_dialog_data_context = new Spreadsheet.ViewModels.Dialogs.EditConditionalRuleDialogViewModel(rule.Data, true);
            edit_dialog.DataContext = edit_dialog_data_context;

            edit_dialog_data_context.SetupCommandBindings(edit_dialog.CommandBindings);

            InternalStoreState(); // The dialog is about to be swapped with a browse for arg
            // Indexer assignment, since InternalStoreState already added "SelectedItem" and Add
            // would throw on the duplicate key.
            this.stored_state.PrivateData["SelectedItem"] = rule;
            this.stored_state.PrivateData.Add("IsEditingRule", true); // initialized because we use this private data in the next functions
            this.stored_state.PrivateData.Add("EditorDialogContext", edit_dialog_data_context); // initialized because we use this private data in the next functions

            Spreadsheet.Services.DialogService.ShowChilDialogAndHideCurrent(edit_dialog, this);
        }

        private void Button_Up(object sender, RoutedEventArgs e)
        {
            var current_index = the_grid.Items.IndexOf(the_grid.SelectedItem);

            // Only scrolls the selected row into view; the order of rules is not changed here.
            if (current_index - 1 > -1)
            {
                the_grid.ScrollIntoView(the_grid.SelectedItem);
            }
        }

        private void Button_Down(object sender, RoutedEventArgs e)
        {
            var current_index = the_grid.Items.IndexOf(the_grid.SelectedItem);

            if (current_index + 1 < the_grid.Items.Count)
            {
                the_grid.ScrollIntoView(the_grid.SelectedItem);
            }
        }
    }
}
