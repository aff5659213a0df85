namespace Spreadsheet.ViewModels.SideBars
{
    /// <summary>
    /// The pivot-table sidebar's model (the selected pivot table's fields and options, and the pivot commands); the SelectionViewModel holds it and ViewModelsFactory hands it on. Its members come with the callers that use them (PivotTableSidebarControl, CommandsDispatcher: left out).
    /// </summary>
    public class PivotTableSideBarViewModel
    {
    }
}
