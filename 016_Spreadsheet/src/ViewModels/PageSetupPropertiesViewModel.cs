namespace Spreadsheet.ViewModels
{
    /// <summary>
    /// The active sheet's page setup as the page layout commands set it (margins, orientation, size, scaling, print area, page breaks); ViewModelsFactory hands out the one instance. Its members come with the callers that use them (CommandsDispatcher: left out).
    /// </summary>
    public class PageSetupPropertiesViewModel
    {
    }
}
