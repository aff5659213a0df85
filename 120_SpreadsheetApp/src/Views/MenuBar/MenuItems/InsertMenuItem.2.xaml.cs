/*
 * Code-behind for the Insert menu item. Opening its submenu refreshes the shape list in
 * GraphicsViewModel, and choosing a shape runs the InsertShape command with that shape type.
 */
using System.Windows.Controls;
using System.Windows;
using MiraLor.Controls;
using DocumentLibrary;
using SpreadsheetApp.ViewModels;
using Spreadsheet.ViewModels;
using Spreadsheet.EventSources;

namespace SpreadsheetApp.Views.MenuBar.MenuItems
{
    /// <summary>
    /// Interaction logic for InsertMenuItem.xaml
    /// </summary>
    public partial class InsertMenuItem : MenuItem
    {
        public InsertMenuItem()
        {
            InitializeComponent();
        }

        private void InsertShape_SelectionChanged(object sender, InsertAutoShapeEventArgs arg)
        {
            // Events with no arguments, or with no ShapeType, are ignored.
            if (arg?.ShapeType is ShapeType type)
            {
                ExcelApp.ExcelCommands.InsertShape.Execute(type, null);
            }
        }

        private void MenuItem_SubmenuOpened(object sender, RoutedEventArgs e)
        {
            ViewModelsFactory.GraphicsViewModel.InitShapes();
        }
    }
}
