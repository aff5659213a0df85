using System.Windows;
using QuareFen.Wpf.Dialogs;

namespace Spreadsheet.Dialogs
{
    /// <summary>Paste Special: which part of the copied cells is pasted, blanks skipped or not, transposed or not (its view model's choices).</summary>
    public partial class PasteSpecialDialog : DialogWindow2
    {
        public PasteSpecialDialog()
        {
            InitializeComponent();
        }

        private void OkClicked(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
