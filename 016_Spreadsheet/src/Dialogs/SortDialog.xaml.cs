using System.Windows;
using QuareFen.Wpf.Dialogs;

namespace Spreadsheet.Dialogs
{
    /// <summary>The sort dialog: the levels that sort the selection (its view model's), added and deleted here.</summary>
    public partial class SortDialog : DialogWindow2
    {
        public SortDialog()
        {
            InitializeComponent();
        }

        private void OkClicked(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
