using QuareFen.Wpf.Dialogs;

namespace Spreadsheet.Messages
{
    /// <summary>
    /// Asked before a sort of a selection inside data that goes on beyond it: sort the whole data (the selection
    /// expands) or the selection alone. Result: 1 expand, 2 the selection alone, 0 cancelled.
    /// </summary>
    public partial class SortWarning : DialogWindow2
    {
        public SortWarning()
        {
            InitializeComponent();
        }

        public int Result { get; set; }

        private void okButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Result = expandSelection.IsChecked == true ? 1 : 2;
            DialogResult = true;
        }
    }
}
