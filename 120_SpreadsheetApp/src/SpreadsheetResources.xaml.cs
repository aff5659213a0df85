using System.Windows;

namespace SpreadsheetApp
{
    /// <summary>The spreadsheet's side bars, its format commands' first colours and the template of its dialogs' reference box, which the first ExcelWindow adds to the application's resources.</summary>
    public partial class SpreadsheetResources : ResourceDictionary
    {
        public SpreadsheetResources()
        {
            InitializeComponent();
        }
    }
}
