/*
 * Code-behind for the Formulas menu item, which only loads its XAML-defined items via
 * InitializeComponent.
 */
using System.Windows.Controls;
using System.Windows;

namespace SpreadsheetApp.Views.MenuBar.MenuItems
{
    /// <summary>
    /// Interaction logic for FormulasMenuItem.xaml
    /// </summary>
    public partial class FormulasMenuItem : MenuItem
    {
        public FormulasMenuItem()
        {
            InitializeComponent();
        }
    }
}
