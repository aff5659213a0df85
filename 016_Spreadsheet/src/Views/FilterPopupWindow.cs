namespace Spreadsheet.Views
{
    /// <summary>
    /// The auto filter's popup that ExcelView opens under a filter button, on the column's
    /// SingleFilterViewModel. No part names the column's values (or an engine call that reads them),
    /// so it shows none.
    /// </summary>
    public class FilterPopupWindow : MiraLor.Controls.ResizablePopupWindow
    {
    }
}
