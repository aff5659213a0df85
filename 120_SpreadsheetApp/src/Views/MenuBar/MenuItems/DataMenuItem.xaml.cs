/*
 * Code-behind for the Data menu item; it only loads its XAML-defined content through
 * InitializeComponent.
 */
using System.Windows.Controls;
using System.Windows;

namespace SpreadsheetApp.Views.MenuBar.MenuItems
{
    /// <summary>
    /// Interaction logic for DataMenuItem.xaml
    /// </summary>
    public partial class DataMenuItem : MenuItem
    {
        public DataMenuItem()
        {
            InitializeComponent();
        }
    }
}
