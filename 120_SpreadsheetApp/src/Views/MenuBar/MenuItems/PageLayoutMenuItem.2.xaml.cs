/*
 * Code-behind for the Page Layout menu item, which only loads its XAML-defined items via
 * InitializeComponent.
 */
using System.Windows.Controls;
using System.Windows;

namespace SpreadsheetApp.Views.MenuBar.MenuItems
{
    /// <summary>
    /// Interaction logic for PageLayoutMenuItem.xaml
    /// </summary>
    public partial class PageLayoutMenuItem : MenuItem
    {
        public PageLayoutMenuItem()
        {
            InitializeComponent();
        }
    }
}
