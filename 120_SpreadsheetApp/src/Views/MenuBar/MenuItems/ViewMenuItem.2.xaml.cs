/*
 * Code-behind for a menu item; its constructor only loads the XAML-declared content.
 */
using System.Windows;
using System.Windows.Controls;
using SpreadsheetApp.Views.TabBar;

namespace SpreadsheetApp.Views.MenuBar.MenuItems
{
    public partial class ViewMenuItem : MenuItem
    {
        public ViewMenuItem()
        {
            InitializeComponent();
        }
    }
}
