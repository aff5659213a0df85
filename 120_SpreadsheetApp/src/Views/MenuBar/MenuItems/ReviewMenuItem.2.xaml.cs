/*
 * Code-behind for the Review menu item, which only loads its XAML-defined items via
 * InitializeComponent.
 */
using System.Windows.Controls;
using System.Windows;

namespace SpreadsheetApp.Views.MenuBar.MenuItems
{
    /// <summary>
    /// Interaction logic for ReviewMenuItem.xaml
    /// </summary>
    public partial class ReviewMenuItem : MenuItem
    {
        public ReviewMenuItem()
        {
            InitializeComponent();
        }
    }
}
