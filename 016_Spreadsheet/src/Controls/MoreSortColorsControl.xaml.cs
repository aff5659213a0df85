using System.Windows.Controls;

namespace Spreadsheet.Controls
{
    /// <summary>
    /// Interaction logic for MoreSortColorsControl.xaml
    /// </summary>
    public partial class MoreSortColorsControl : UserControl
    {
        /// <summary>
        /// The control defines no behaviour of its own; only the XAML content is loaded.
        /// </summary>
        public MoreSortColorsControl()
        {
            InitializeComponent();
        }
    }
}
