/*
 * Validates the row and column counts of a table-insert dialog before the dialog accepts them.
 * ValidateInput reads the counts from the InsertTableControlViewModel set as DataContext. It
 * checks each count against 1..Max and then against an optional validator. On failure it shows a
 * message box, then waits until the UI is idle to move focus to the control at fault, select its
 * text and show a tooltip with the same message.
 */
using QuareFen.Localization.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;

namespace MiraLor
{
    using Resources = QuareFen.Localization.Resources.SharedStrings;

    /// <summary>
    /// Interaction logic for InsertTableControl.xaml
    /// </summary>
    public partial class InsertTableControl : UserControl
    {
        public InsertTableControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns true only when a view model is present and both counts pass. A missing or
        /// differently typed DataContext returns false without any message.
        /// </summary>
        public bool ValidateInput()
        {
            InsertTableControlViewModel vm = DataContext as InsertTableControlViewModel;
            if (vm != null)
            {
                // Both checks write to the same pair of variables, so when columns and rows both
                // fail, the row error is the one shown and focused, because it is checked second.
                string validationMessage = string.Empty;
                IInputElement wrongControl = null;

                //wrong column input
                if (vm.NumberColumns < 1 || vm.NumberColumns > vm.MaxColumns)
                {
                    wrongControl = xNumberColumns;
                    validationMessage = string.Format(SharedStrings.InsertTableDialog_WrongColumnRange, vm.MaxColumns);
                }
                else if (vm.NumColumnsValidator != null)
                {
                    // The double count is cast to int, which truncates: with MaxColumns 63, 2.7
                    // passes the range check and reaches the validator as 2. A null result means
                    // no error. An empty string is stored as the message but still counts as
                    // success at the final check, because that check treats an empty message as no
                    // error.
                    var validatorError = vm.NumColumnsValidator((int)vm.NumberColumns);
                    if (validatorError != null)
                    {
                        wrongControl = xNumberColumns;
                        validationMessage = validatorError;
                    }
                }

                //wrong row input
                if (vm.NumberRows < 1 || vm.NumberRows > vm.MaxRows)
                {
                    wrongControl = xNumberRows;
                    validationMessage = string.Format(SharedStrings.InsertTableDialog_WrongRowRange, vm.MaxRows);
                }
                else if (vm.NumRowsValidator != null)
                {
                    var validatorError = vm.NumRowsValidator((int)vm.NumberRows);
                    if (!string.IsNullOrEmpty(validatorError))
                    {
                        wrongControl = xNumberRows;
                        validationMessage = validatorError;
                    }
                }

                // Every branch that sets a message also sets wrongControl, so wrongControl is
                // non-null inside the deferred action below.
                if (!string.IsNullOrEmpty(validationMessage))
                {
                    string title = SharedStrings.InsertTableDialogTitle;
                    GaldeTix.Show(Window.GetWindow(this), validationMessage, title, GaldeTixButton.OK, GaldeTixImage.Asterisk);

                    //show tooltip for wrongControl, select all of his text and return focus input 
                    // to take the focus after the message box 
                    #region
                    this.Dispatcher.BeginInvoke
                        (
                            DispatcherPriority.ApplicationIdle,
                            new System.Action(() =>
                            {
                                wrongControl.Focus();
                                Keyboard.Focus(wrongControl);

                                // Only NumericUpDownCrtl targets get text selection and a tooltip;
                                // any other element just receives focus.
                                if (wrongControl is NumericUpDownCrtl)
                                {
                                    (wrongControl as NumericUpDownCrtl).SelectAll();

                                    ToolTip toolTip = new ToolTip();
                                    toolTip.Content = validationMessage;
                                    toolTip.Placement = PlacementMode.Top; 
                                    toolTip.PlacementTarget = (wrongControl as NumericUpDownCrtl); 
                                    toolTip.StaysOpen = false;
                                    // The tooltip is opened from code, anchored above the control,
                                    // instead of waiting for the mouse to hover over it.
                                    toolTip.IsOpen = true;
                                }
                            })
                        );
                    #endregion
                }
                else
                {
                    return true;
                }
            }

            return false;
        }


    }
}
