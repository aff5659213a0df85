/*
 * Code-behind for a menu item whose content is declared in XAML.
 */
using System.Windows.Controls;

namespace SpreadsheetApp.Views.MenuBar.MenuItems
{
    public partial class TestMenuItem : MenuItem
    {
        public TestMenuItem()
        {
            InitializeComponent();
        }
    }
}
