/*
 * Hosts the text-import settings, where the button opens an advanced-options dialog that shares
 * this control's view model. Text boxes commit their edit on Enter and discard it on Escape.
 */
using Spreadsheet.Dialogs;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Spreadsheet.Controls
{
    public partial class ImportTextDataControl : UserControl
    {
		public ImportTextDataControl()
		{
			InitializeComponent();
		}

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var advancedDataOption = new ImportTextDataAdvancedOptionsDialog();
            // Passing the same DataContext means the dialog edits the very object this control is
            // bound to, so its changes show here without copying.
            advancedDataOption.DataContext = DataContext;
            advancedDataOption.ShowDialog();
        }

		private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // Marking Enter handled stops it from reaching the text box or parent controls,
                // and UpdateSource then pushes the typed text to the bound property.
                e.Handled = true;
                Keyboard.ClearFocus();
                (sender as TextBox).GetBindingExpression(TextBox.TextProperty)!.UpdateSource();
            }

            if (e.Key == Key.Escape)
            {
                // Escape clears focus and then UpdateTarget reloads the text from the bound
                // source, throwing away the unsaved typing.
                e.Handled = true;
                Keyboard.ClearFocus();
                (sender as TextBox).GetBindingExpression(TextBox.TextProperty)!.UpdateTarget();
            }
        }
    }
}
