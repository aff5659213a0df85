/*
 * Handles keyboard commit and cancel for the editable fields of the chart elements panel, and
 * passes one button click to the shared chart format view model. In both key handlers, Enter
 * writes the field's text to its bound source and Escape reloads the text from that source. After
 * either key, select-ref mode in ExcelLib is ended and keyboard focus is cleared. Other keys, and
 * senders of any other type, are ignored.
 */
#pragma warning disable IDE1006 // Naming Styles

using ExcelLibInterop;
using Spreadsheet.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Spreadsheet.Controls
{
    /// <summary>
    /// Interaction logic for ChartElementsControl.xaml
    /// </summary>
    public partial class ChartElementsControl : UserControl
    {
        public ChartElementsControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Only an EditWithBrowseCells sender is handled, through the binding on its TextProperty.
        /// </summary>
        private void OnTextBoxKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            var editField = sender as EditWithBrowseCells;
            if (editField != null)
            {
                switch (e.Key)
                {
                    case Key.Enter:
                        // Commits the typed text to the bound property before focus is cleared.
                        editField.GetBindingExpression(EditWithBrowseCells.TextProperty).UpdateSource();
                        ExcelLib.QuitSelectRefMode();
                        Keyboard.ClearFocus();
                        break;
                    case Key.Escape:
                        // Discards the edit by pulling the current source value back into the
                        // field.
                        editField.GetBindingExpression(EditWithBrowseCells.TextProperty).UpdateTarget();
                        ExcelLib.QuitSelectRefMode();
                        Keyboard.ClearFocus();
                        break;
                }
            }
        }
        /// <summary>
        /// Does no saving itself: it calls SelectEveryShape on the ChartFormatViewModel that
        /// ViewModelsFactory provides.
        /// </summary>
        public void SaveLayout_Click(object sender, RoutedEventArgs e)
        {
            ViewModelsFactory.ChartFormatViewModel.SelectEveryShape();
        }

        /// <summary>
        /// Gives a ComboBox's Text binding the same Enter and Escape handling as OnTextBoxKeyDown.
        /// </summary>
        private void ComboBox_KeyDown(object sender, KeyEventArgs e)
        {
            var comboBox = sender as ComboBox;
            if (comboBox != null)
            {
                switch (e.Key)
                {
                    case Key.Enter:
                        comboBox.GetBindingExpression(ComboBox.TextProperty).UpdateSource();
                        ExcelLib.QuitSelectRefMode();
                        Keyboard.ClearFocus();
                        break;
                    case Key.Escape:
                        comboBox.GetBindingExpression(ComboBox.TextProperty).UpdateTarget();
                        ExcelLib.QuitSelectRefMode();
                        Keyboard.ClearFocus();
                        break;
                }
            }
        }
    }
}
