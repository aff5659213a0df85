/*
 * Code-behind for this MenuItem, which only loads its XAML content.
 */
using System.Windows.Controls;

namespace PDFCommon.Views.Ribbon.Tabs
{
    public partial class ProtectTab : MenuItem
    {
        public ProtectTab()
        {
            InitializeComponent();
        }
    }
}
