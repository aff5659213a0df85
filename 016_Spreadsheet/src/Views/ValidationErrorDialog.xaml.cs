using System.Windows;
using QuareFen.Wpf.Dialogs;
using Spreadsheet.ViewModels.Dialogs;

namespace Spreadsheet.Views
{
    /// <summary>
    /// Shows a ValidationErrorDialogViewModel: OK keeps the value that broke the rule, Cancel (or closing) undoes it.
    /// </summary>
    public partial class ValidationErrorDialog : DialogWindow2
    {
        public ValidationErrorDialog()
        {
            InitializeComponent();
        }

        private void OkClicked(object sender, RoutedEventArgs e)
        {
            if (DataContext is ValidationErrorDialogViewModel model)
            {
                model.CancelChanges = false;
            }
            DialogResult = true;
        }
    }
}
