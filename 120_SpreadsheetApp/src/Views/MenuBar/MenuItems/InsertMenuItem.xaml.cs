/*
 * Code-behind for the Insert menu. Choosing a shape runs the insert-shape command, and opening the
 * submenu initializes the shapes.
 */
using System.Windows;
using System.Windows.Controls;
using ExcelApp;
using MiraLor.Controls;
using Spreadsheet.ViewModels;

namespace SpreadsheetApp.Views.MenuBar.MenuItems;

public partial class InsertMenuItem
{
    public InsertMenuItem()
    {
        InitializeComponent();
    }
    
    private void InsertShape_SelectionChanged(object sender, InsertAutoShapeEventArgs arg)
    {
        // A null argument or a null shape type does nothing.
        if (arg?.ShapeType is { } shapeType)
        {
            ExcelCommands.InsertShape.Execute(shapeType, null);
        }
    }

    private void MenuItem_SubmenuOpened(object sender, RoutedEventArgs e)
    {
        ViewModelsFactory.GraphicsViewModel.InitShapes();
    }
}
