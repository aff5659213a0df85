namespace Spreadsheet.Views
{
    /// <summary>
    /// The auto filter's popup that ExcelView opens under a filter button, on the column's
    /// SingleFilterViewModel.
    /// </summary>
    public class FilterPopupWindow : MiraLor.Controls.ResizablePopupWindow
    {
    }
}
