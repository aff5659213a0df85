using Spreadsheet.Utils;
using Xunit;

namespace OfficeSuite.Tests.Spreadsheet
{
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
