namespace Spreadsheet.ViewModels
{
    /// <summary>
    /// The selected chart's format model (the chart element that is selected, and where the chart's side buttons stand); ViewModelsFactory hands out the one instance. Its members come with the callers that use them (ExcelShapeEditor, ChartElementsControl: left out).
    /// </summary>
    public class ChartFormatViewModel
    {
    }
}
