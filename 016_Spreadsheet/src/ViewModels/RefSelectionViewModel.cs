namespace Spreadsheet.ViewModels
{
    /// <summary>
    /// The cell references that an edited formula or a sidebar's range box points at, highlighted on the grid; ViewModelsFactory hands out the one instance. Its members come with the callers that use them (the formula box, the table and pivot sidebars: left out).
    /// </summary>
    public class RefSelectionViewModel
    {
    }
}
