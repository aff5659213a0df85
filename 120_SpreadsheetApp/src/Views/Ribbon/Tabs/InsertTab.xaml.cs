/*
 * Code-behind for the Insert ribbon tab: a shape picked in the shape gallery runs
 * ExcelCommands.InsertShape with its ShapeType, and when a dropdown on the tab opens, the graphics
 * view model first initialises its shapes.
 */
using DocumentLibrary;
using ExcelApp;
using MiraLor.Controls;
using MiraLor.Controls.LayoutContainers;
using MiraLor.Controls.Ribbon;
using MiraLor.MessageBoxShell;
using MiraLor.ResourceManagement;
using MiraLor.ResourceManagement.ControlWrappers;
using Prism.Commands;
using ReadDocument;
using Spreadsheet.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace SpreadsheetApp.Views.Ribbon.Tabs
{
    /// <summary>
    /// Interaction logic for InsertTab.xaml
    /// </summary>
    public partial class InsertTab : OfficeRadRibbonTab
    {
        
        public InsertTab()
        {
            InitializeComponent();
          }

        private void InsertShape_SelectionChanged(object sender, InsertAutoShapeEventArgs arg)
        {
            // Null event args or a null ShapeType mean no shape was chosen, so nothing runs.
            if (arg?.ShapeType != null)
            {
                ShapeType shape = (ShapeType)arg.ShapeType;
                ExcelCommands.InsertShape.Execute(shape, null);
            }
        }

        private void OfficeRadRibbonTab_DropDownOpening(object sender, RoutedEventArgs e)
        {
            ViewModelsFactory.GraphicsViewModel.InitShapes();
        }
    }

}
