/*
 * Code-behind for the Edit menu item; it only loads its XAML-defined content through
 * InitializeComponent.
 */
using System.Windows.Controls;
using System.Windows;

namespace SpreadsheetApp.Views.MenuBar.MenuItems
{
    /// <summary>
    /// Interaction logic for EditMenuItem.xaml
    /// </summary>
    public partial class EditMenuItem : MenuItem
    {
        public EditMenuItem() 
        {
            InitializeComponent();
        }
    }
}
