namespace Spreadsheet.ViewModels
{
    /// <summary>
    /// The active sheet's page setup as the page layout commands set it (margins, orientation, size, scaling, print area, page breaks); the workbook's DocumentViewModel holds it and ViewModelsFactory hands it on. Its members come with the callers that use them (CommandsDispatcher: left out).
    /// </summary>
    public class PageSetupPropertiesViewModel
    {
    }
}
