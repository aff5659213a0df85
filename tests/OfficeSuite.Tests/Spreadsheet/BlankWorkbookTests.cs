using System.IO;
using ExcelLibInterop;
using Spreadsheet.ViewModels;
using Xunit;

namespace OfficeSuite.Tests.Spreadsheet
{
    /// <summary>
    /// The spreadsheet's start creates a blank workbook through the engine's glue (SpreadsheetDocumentViewModel.New calls
    /// the workbook's model), here on the engine's stand-in (stubs/DocumentEngine), which holds no sheet.
    /// </summary>
    public class BlankWorkbookTests
    {
        [Fact]
        public void ANewWorkbookIsCreatedThroughTheEngineAndReadBack()
        {
            var workbook = new ExcelViewModel();

            workbook.New(string.Empty, Path.GetTempPath());

            Assert.Equal(".xlsx", workbook.FileExtension);
            Assert.Empty(ExcelLib.GetSheetInfos());
            Assert.False(ExcelLib.IsModified());
        }
    }
}
