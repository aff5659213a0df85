/*
 * Code-behind for a user control that only loads its XAML-defined content in its constructor.
 */
using System.Windows.Controls;

namespace Spreadsheet.Controls
{
    /// <summary>
    /// Interaction logic for CustomAutoFilterControl.xaml
    /// </summary>
    public partial class CustomAutoFilterControl : UserControl
    {
        public CustomAutoFilterControl()
        {
            InitializeComponent();
        }
    }
}
