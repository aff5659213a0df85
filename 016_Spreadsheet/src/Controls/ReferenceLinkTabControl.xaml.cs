using System.Windows.Controls;

namespace Spreadsheet.Controls
{
    /// <summary>
    /// The hyperlink dialog's first tab: the text to display, and a web or file address or a cell of a sheet to link to
    /// (xCellAddress takes the reference picked on the sheet).
    /// </summary>
    public partial class ReferenceLinkTabControl : TabItem
    {
        public ReferenceLinkTabControl()
        {
            InitializeComponent();
        }
    }
}
