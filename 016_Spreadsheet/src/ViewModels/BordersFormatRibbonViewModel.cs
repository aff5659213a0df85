namespace Spreadsheet.ViewModels
{
    /// <summary>
    /// The borders part of the selection's format, as the ribbon's border commands set it; ViewModelsFactory hands out the one instance. No caller in any part uses a member of it yet.
    /// </summary>
    public class BordersFormatRibbonViewModel
    {
    }
}
