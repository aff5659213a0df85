using System.Windows.Controls;

namespace Spreadsheet.Controls
{
    /// <summary>
    /// The file menu's print settings view for a workbook, on the print page's view model (PrintSettingsFileMenuViewModel).
    /// No part holds its layout, so it is a plain view that shows no settings of its own.
    /// </summary>
    public class PrintSettingsFileMenu : UserControl
    {
    }

    /// <summary>
    /// The file menu's print preview for a workbook. The engine renders the preview's pages in its print preview
    /// session (a renderer that is not rebuilt), so this view holds none.
    /// </summary>
    public class PrintPreview : UserControl
    {
    }
}
