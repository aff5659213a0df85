namespace Spreadsheet.ViewModels.SideBars
{
    /// <summary>
    /// The format-table sidebar's model (the selected table's name and style); ViewModelsFactory hands out the one instance. Its members come with the callers that use them (FormatTableSidebarControl: left out).
    /// </summary>
    public class FormatTableSideBarViewModel
    {
    }
}
