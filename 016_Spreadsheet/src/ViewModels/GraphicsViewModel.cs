using ExcelLibInterop;

namespace Spreadsheet.ViewModels
{
    /// <summary>
    /// The pictures, shapes and charts of the workbook's insert commands; ViewModelsFactory hands out the one instance. Its members come with the callers that use them (the insert tab and menu, the chart dialogs: left out).
    /// </summary>
    public class GraphicsViewModel
    {
        /// <summary>The selected chart is one that the engine cannot edit; a chart type is then not applied.</summary>
        public bool IsInvalidChartSelected => ExcelLib.IsInvalidChartSelected;
    }
}
