namespace Spreadsheet.ViewModels
{
    /// <summary>
    /// The alignment part of the selection's format, as the ribbon's alignment commands set it; ViewModelsFactory hands out the one instance. Its members come with the callers that use them (CommandsDispatcher, FormulaBoxInplace: left out).
    /// </summary>
    public class AlignmentFormatRibbonViewModel
    {
        /// <summary>The selection's text wraps in its cells (the in-cell editor then grows down rather than sideways).</summary>
        public bool Wrap => ExcelLibInterop.ExcelLib.GetSelectionFormat(out ExcelLibInterop.Format format) && format.Alignment?.WrapText == true;
    }
}
