/*
 * Draws a print preview page by asking the print-settings view model in the DataContext for an
 * image of the requested pixel size and document viewport. If the DataContext is any other type,
 * Draw returns null.
 */
using System.Windows;
using System.Windows.Media;
using MiraLor;
using ExcelLibInterop;
using Spreadsheet.ViewModels;
using QuareFen.Modules;
using QuareFen;

namespace Spreadsheet.Controls
{
    class ExcelPrintPreviewPage : CommonPrintPreviewPage
    {
        protected override ImageSource Draw(Size pixelSize, Rect documentViewPort)
        {
            return this.ViewModel?.DoUpdatePreviewImage(pixelSize.Width, pixelSize.Height, documentViewPort);
        }

        private SpreadsheetPrintSettingsFileMenuViewModel ViewModel
        {
            get
            {
                return this.DataContext as SpreadsheetPrintSettingsFileMenuViewModel;
            }
        }
    }
}
