using System.Windows.Controls;

namespace Spreadsheet.Controls
{
    /// <summary>
    /// The Border page of the Format Cells dialogs (FormatCellsDialog, ConditionalFormatCellsdialog): its data context is
    /// the dialog's BordersPageViewModel.
    /// </summary>
    public partial class BordersPage : UserControl
    {
        public BordersPage()
        {
            InitializeComponent();
        }
    }
}
