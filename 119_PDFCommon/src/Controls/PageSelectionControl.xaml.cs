/*
 * Code-behind for a user control that only loads its XAML content.
 */
using System.Windows;
using System.Windows.Controls;

namespace PDFCommon.Controls
{
    public partial class PageSelectionControl : UserControl
    {
        public PageSelectionControl()
        {
            InitializeComponent();
        }
    }
}
