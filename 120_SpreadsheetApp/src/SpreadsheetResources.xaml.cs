using System.Windows;

namespace SpreadsheetApp
{
    /// <summary>The spreadsheet's side bars and the template of its dialogs' reference box, which ExcelWindow adds to the application's resources.</summary>
    public partial class SpreadsheetResources : ResourceDictionary
    {
        public SpreadsheetResources()
        {
            InitializeComponent();
        }
    }
}
