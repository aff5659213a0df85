/*
 * Code-behind for the sheets menu bar, which only builds its XAML-defined items through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using Spreadsheet.ViewModels;

namespace SpreadsheetApp.Views.MenuBar
{
    /// <summary>
    /// Interaction logic for SheetsMenu.xaml
    /// </summary>
    public partial class SheetsMenu : Menu
    {
        public SheetsMenu()
        {
            InitializeComponent();
        }
    }
}
