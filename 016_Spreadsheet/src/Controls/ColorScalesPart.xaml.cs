using System.Windows.Controls;

namespace Spreadsheet.Controls
{
    /// <summary>
    /// Interaction logic for ColorScalesPart.xaml
    /// </summary>
    public partial class ColorScalesPart : UserControl
    {
        /// <summary>
        /// Builds the colour scales panel from its XAML.
        /// </summary>
        public ColorScalesPart()
        {
            InitializeComponent();
        }
    }
}
