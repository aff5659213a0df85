namespace Spreadsheet.ViewModels
{
    /// <summary>
    /// The protection part of the selection's format, as the ribbon's lock-cell command sets it; ViewModelsFactory hands out the one instance. No caller in any part uses a member of it yet.
    /// </summary>
    public class ProtectionFormatRibbonViewModel
    {
    }
}
