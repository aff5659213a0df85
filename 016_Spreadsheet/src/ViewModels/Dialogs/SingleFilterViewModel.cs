using ExcelLibInterop;

namespace Spreadsheet.ViewModels.Dialogs
{
    /// <summary>
    /// The choices of one column's auto filter; ViewModelsFactory holds the one that is open. Its members come with the callers that use them (the filter popup of ExcelView, the filter's choice lists: left out).
    /// </summary>
    public class SingleFilterViewModel
    {
        public SingleFilterViewModel(CellAddress cell)
        {
            Cell = cell;
        }

        /// <summary>The cell of the filter's button: its column is the one filtered.</summary>
        public CellAddress Cell { get; }
    }
}
