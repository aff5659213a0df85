using System.Windows.Controls;

namespace Spreadsheet.Dialogs
{
    /// <summary>
    /// Interaction logic for CellProtectionDialog.xaml
    /// </summary>
    public partial class CellProtectionDialog : UserControl
    {
        public CellProtectionDialog()
        {
            InitializeComponent();
        }
    }
}
