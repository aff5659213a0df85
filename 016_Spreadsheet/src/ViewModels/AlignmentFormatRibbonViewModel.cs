namespace Spreadsheet.ViewModels
{
    /// <summary>
    /// The alignment part of the selection's format, as the ribbon's alignment commands set it; ViewModelsFactory hands out the one instance. Its members come with the callers that use them (CommandsDispatcher, FormulaBoxInplace: left out).
    /// </summary>
    public class AlignmentFormatRibbonViewModel
    {
    }
}
