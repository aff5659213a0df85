namespace Spreadsheet.ViewModels.Ribbon
{
    /// <summary>
    /// The number format of the selection, as the ribbon's number-format commands set it; the SelectionViewModel holds it and ViewModelsFactory hands it on. Its members come with the callers that use them (CommandsDispatcher, the number-format dialogs: left out).
    /// </summary>
    public class NumberFormatRibbonViewModel
    {
    }
}
