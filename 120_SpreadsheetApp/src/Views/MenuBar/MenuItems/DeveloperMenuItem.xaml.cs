/*
 * Code-behind for the Developer menu item, which only loads its XAML-defined items via
 * InitializeComponent.
 */
using System.Windows.Controls;
using System.Windows;

namespace SpreadsheetApp.Views.MenuBar.MenuItems
{
    /// <summary>
    /// Interaction logic for DeveloperMenuItem.xaml
    /// </summary>
    public partial class DeveloperMenuItem : MenuItem
    {
        public DeveloperMenuItem()
        {
            InitializeComponent();
        }
    }
}
