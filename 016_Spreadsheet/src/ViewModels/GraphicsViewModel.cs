namespace Spreadsheet.ViewModels
{
    /// <summary>
    /// The pictures, shapes and charts of the workbook's insert commands; ViewModelsFactory hands out the one instance. Its members come with the callers that use them (the insert tab and menu, the chart dialogs: left out).
    /// </summary>
    public class GraphicsViewModel
    {
    }
}
