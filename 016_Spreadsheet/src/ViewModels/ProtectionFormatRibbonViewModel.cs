namespace Spreadsheet.ViewModels
{
    /// <summary>
    /// The protection part of the selection's format, as the ribbon's lock-cell command sets it; the SelectionViewModel holds it and ViewModelsFactory hands it on. No caller in any part uses a member of it yet.
    /// </summary>
    public class ProtectionFormatRibbonViewModel
    {
    }
}
