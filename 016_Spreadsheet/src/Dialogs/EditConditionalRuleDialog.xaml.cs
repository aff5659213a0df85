/*
 * Edits a conditional formatting rule and can step aside so the user can browse for a reference,
 * then come back with its state. The browse command saves the window bounds, title, data context
 * and the text of the field named by its parameter. It sets the DialogService browse flags and
 * closes with false. RestoreState puts the bounds and data context back, rewires the view model's
 * commands, and writes the saved text back once the dispatcher reaches ContextIdle. StoreState
 * returns the pending capture, or null when none is pending.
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
    /// Interaction logic for EditConditionalRuleDialog.xaml
    /// </summary>
    public partial class EditConditionalRuleDialog : DialogWindow2, IStatefulDialog
    {
        /// <summary>
        /// Set by the browse command, and cleared once a restore has written the field text back.
        /// </summary>
        private CommonBrowseForRefsState stored_state = null;

        public EditConditionalRuleDialog()
        {
            InitializeComponent();
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            // CanApplyChanges is found by reflection, so any view model can block OK. If the model
            // lacks this property, OK always closes the dialog.
            PropertyInfo prop_info = this.DataContext.GetType().GetProperty("CanApplyChanges");

            if (prop_info != null)
            {
                bool can_apply_changes = (bool)prop_info.GetValue(DataContext);
                if (!can_apply_changes)
                    return;
            }

            DialogResult = true;
        }

        /// <summary>
        /// Always reads 0, and assignments are discarded.
        /// </summary>
        public double mw { get { return 0; } set { } }
        public double mh { get { return 0; } set { } }

        /// <summary>
        /// Any change to MinWidth or MinHeight is reset to 0. Setting the value back to 0 fires
        /// once more, but then the value is unchanged, so the calls stop.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property.Name == "MinWidth")
                base.MinWidth = 0;
            if (e.Property.Name == "MinHeight")
                base.MinHeight = 0;
        }
        /// <summary>
        /// The minimum sizes are also reset to 0 after every resize.
        /// </summary>
        private void DialogWindowBase_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            base.MinHeight = 0;
            base.MinWidth = 0;
        }

        public object StoreState()
        {
            return stored_state;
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
                // Writing the text at ContextIdle lets pending loading and layout work finish
                // before the text boxes are set.
                Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() =>
                {
                    // Any ArgName other than ConditionalFormula or Arg1 goes to Arg2, matching the
                    // choice made in the browse command.
                    if (old_state.PrivateData["ArgName"] as string == "ConditionalFormula")
                        this.exprcr_part.ConditionalFormula.Text = old_state.FieldText;
                    else if (old_state.PrivateData["ArgName"] as string == "Arg1")
                        this.hlcr_part.Arg1.Text = old_state.FieldText;
                    else
                        this.hlcr_part.Arg2.Text = old_state.FieldText;
                    // After this, StoreState returns null until the next browse.
                    stored_state = null;
                }));
                return true;
            }
            return false;
        }


        private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            stored_state = new CommonBrowseForRefsState();
            // X and Y are written here and read back as Left and Top in RestoreState.
            stored_state.WindowRect.Y = Top;
            stored_state.WindowRect.X = Left;
            stored_state.WindowRect.Width = Width;
            stored_state.WindowRect.Height = Height;
            stored_state.Title = Title;
            stored_state.DataContext = DataContext;
            // The command parameter names the field to save. Any value other than the two known
            // names saves Arg2.
            if (e.Parameter as string == "ConditionalFormula")
                stored_state.FieldText = this.exprcr_part.ConditionalFormula.Text;
            else
                stored_state.FieldText = e.Parameter as string == "Arg1" ? this.hlcr_part.Arg1.Text : this.hlcr_part.Arg2.Text;

            // The raw parameter is kept under ArgName so that RestoreState can pick the same
            // field.
            stored_state.PrivateData.Add("ArgName", e.Parameter);
            // Asks the dialog service to browse for a reference in absolute mode.
            DialogService.WantsBrowseForArgs = true;
            DialogService.BrowseForArgsMode = BrowseForReferenceMode.Absolute;

            // The dialog closes with false only after the state and the browse flags are set.
            DialogResult = false;
        }
    }
}
