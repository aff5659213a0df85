using System.IO;
using Spreadsheet.Utils;
using Spreadsheet.ViewModels;
using Xunit;

namespace OfficeSuite.Tests.Spreadsheet
{
    [Collection("spreadsheet engine")]
    public class SpreadsheetFileTypeTests
    {
        [Fact]
        public void AWorkbookExtensionGoesToTheEnginesFileTypeAndBack()
        {
            Assert.Equal(3, ExcelUtils.FileExtToFileType(".xlsx"));
            Assert.Equal(".csv", ExcelUtils.FileTypeToFileExt(ExcelUtils.FileExtToFileType(".csv")));
            Assert.Equal(".xlsx", ExcelUtils.FileTypeToFileExt(9));
            Assert.Equal(".xls", ExcelUtils.FileTypeToFileExt(10));
        }

        /// <summary>
        /// The engine answers an opened file's type (here its stand-in, by the path's extension), which the workbook keeps and
        /// saves in.
        /// </summary>
        [Fact]
        public void AnOpenedCsvFileAnswersTheCsvType()
        {
            var workbook = new ExcelViewModel();

            Assert.Equal(".csv", workbook.Open(Path.Combine(Path.GetTempPath(), "Sales.csv"), "Sales.csv", Path.GetTempPath()).Result);
            Assert.Equal(".csv", workbook.FileExtension);
        }

        [Fact]
        public void AnUnknownMissingOrUpperCaseExtensionHasNoFileType()
        {
            Assert.Equal(0, ExcelUtils.FileExtToFileType(".txt"));
            Assert.Equal(0, ExcelUtils.FileExtToFileType(null));
            Assert.Equal(0, ExcelUtils.FileExtToFileType(".XLSX"));
            Assert.Equal("", ExcelUtils.FileTypeToFileExt(0));
        }

        [Fact]
        public void ATextIsRightToLeftByItsFirstCharacter()
        {
            Assert.True(ExcelUtils.startsWithRTL("\u05D0bc"));
            Assert.True(ExcelUtils.startsWithRTL("\u0628"));
            Assert.True(ExcelUtils.startsWithRTL("\U00010900"));
            Assert.False(ExcelUtils.startsWithRTL("abc \u05D0"));
            Assert.False(ExcelUtils.startsWithRTL("\u05EB"));
            Assert.False(ExcelUtils.startsWithRTL(""));
        }
    }
}
