/*
 * Edits the formula of an expression-based conditional format and can step aside so the user can
 * browse for a reference. The browse command saves the window bounds, title, data context and
 * formula text, asks for absolute-mode browsing, and closes with false. RestoreState reapplies the
 * bounds and data context, rewires commands when the model is an
 * EditConditionalRuleDialogViewModel, and writes the formula back at ContextIdle. OK is held back
 * while the model's CanApplyChanges is false.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using QuareFen.Wpf.Dialogs;
using Spreadsheet.Services;

namespace Spreadsheet.Dialogs
{
    /// <summary>
    /// Interaction logic for ExpressionConditionalFormatDialog.xaml
    /// </summary>
    public partial class ExpressionConditionalFormatDialog : DialogWindow2, IStatefulDialog
    {
        /// <summary>
        /// Not null only between a browse command and the end of the next restore.
        /// </summary>
        private CommonBrowseForRefsState stored_state = null;

        public ExpressionConditionalFormatDialog()
        {
            InitializeComponent();
        }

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
                (DataContext as ViewModels.Dialogs.EditConditionalRuleDialogViewModel)?.SetupCommandBindings(CommandBindings);
                // Deferring to ContextIdle lets pending loading and layout finish before the
                // formula box is set.
                Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() =>
                {
                    // Both branches write the formula box, so the stored ArgName does not change
                    // the outcome.
                    if (old_state.PrivateData["ArgName"] as string == "ConditionalFormula")
                        this.xContent.ConditionalFormula.Text = old_state.FieldText;
                    else
                        this.xContent.ConditionalFormula.Text = old_state.FieldText;
                    // Clearing the capture makes StoreState return null again.
                    stored_state = null;
                }));
                return true;
            }
            return false;
        }

        public object StoreState()
        {
            return stored_state;
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            // Looked up by reflection. A model without CanApplyChanges never blocks OK.
            PropertyInfo prop_info = this.DataContext.GetType().GetProperty("CanApplyChanges");

            if (prop_info != null)
            {
                bool can_apply_changes = (bool)prop_info.GetValue(DataContext);
                if (!can_apply_changes)
                    return;
            }

            DialogResult = true;
        }

        private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            stored_state = new CommonBrowseForRefsState();
            stored_state.WindowRect.Y = Top;
            stored_state.WindowRect.X = Left;
            stored_state.WindowRect.Width = Width;
            stored_state.WindowRect.Height = Height;
            stored_state.Title = Title;
            stored_state.DataContext = DataContext;
            // The formula text is saved whatever the command parameter is.
            stored_state.FieldText = this.xContent.ConditionalFormula.Text;
            // The parameter is still recorded under ArgName, which RestoreState reads.
            stored_state.PrivateData.Add("ArgName", e.Parameter);
            DialogService.WantsBrowseForArgs = true;
            DialogService.BrowseForArgsMode = BrowseForReferenceMode.Absolute;

            DialogResult = false;
        }
    }
}
