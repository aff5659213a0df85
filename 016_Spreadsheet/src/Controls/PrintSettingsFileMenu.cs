using System.Windows.Controls;

namespace Spreadsheet.Controls
{
    /// <summary>
    /// The file menu's print settings view for a workbook: ExcelFactoryCreator gives it to the print page, whose item
    /// (PrintFileMenuItem) is its data context.
    /// </summary>
    public partial class PrintSettingsFileMenu : UserControl
    {
        public PrintSettingsFileMenu()
        {
            InitializeComponent();
        }
    }

    /// <summary>
    /// The file menu's print preview for a workbook. The engine renders the preview's pages in its print preview
    /// session (a renderer that is not rebuilt), so this view holds none.
    /// </summary>
    public class PrintPreview : UserControl
    {
    }
}
