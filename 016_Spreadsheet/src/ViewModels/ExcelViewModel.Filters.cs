using Spreadsheet.ViewModels.Dialogs;

namespace Spreadsheet.ViewModels
{
    /// <summary>
    /// The pivot table filters that are open (the page filter's and a field's popups): the sheet view sets them when it
    /// opens a popup, the popup clears them when it closes.
    /// </summary>
    public partial class ExcelViewModel
    {
        public PivotPageFilterViewModel PivotPageFilterViewModel { get; set; }

        public PivotFieldFilterViewModel PivotFieldFilterViewModel { get; set; }
    }
}
