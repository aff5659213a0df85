namespace Spreadsheet.ViewModels
{
    /// <summary>
    /// The borders part of the selection's format, as the ribbon's border commands set it; the SelectionViewModel holds it and ViewModelsFactory hands it on. No caller in any part uses a member of it yet.
    /// </summary>
    public class BordersFormatRibbonViewModel
    {
    }
}
