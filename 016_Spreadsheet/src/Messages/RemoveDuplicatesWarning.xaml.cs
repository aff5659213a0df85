/*
 * Dialog that stores the user's choice in Result: 1 if OK is pressed with expandSelection checked,
 * 2 if it is unchecked or indeterminate, and 0 after cancel. Only OK sets DialogResult to true.
 */
using QuareFen.Wpf.Dialogs;

namespace Spreadsheet.Messages
{
    /// <summary>
    /// Interaction logic for RemoveDuplicatesWarning.xaml
    /// </summary>
    public partial class RemoveDuplicatesWarning : DialogWindow2
    {
        public RemoveDuplicatesWarning()
        {
            InitializeComponent();
        }

        public int Result { get; set; }

        private void okButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Result = this.expandSelection.IsChecked.GetValueOrDefault(false) ? 1 : 2;
            DialogResult = true;
        }

        private void cancelButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Result = 0;
        }
    }
}
