using ExcelLibInterop;
using Spreadsheet.Dialogs;
using Xunit;

namespace OfficeSuite.Tests.Spreadsheet
{
    public class NumberFormatChoicesTests
    {
        [Fact]
        public void TheDateTimeCategorySplitsIntoDateAndTimeItems()
        {
            Assert.Equal("DateItem", new NumberFormatData { FormatType = EFormatTypes.eFormatDateTime }.AutomationId);
            Assert.Equal("TimeItem", new NumberFormatData { FormatType = EFormatTypes.eFormatDateTime, IsTime = true }.AutomationId);
            Assert.Equal("CustomItem", new NumberFormatData { FormatType = EFormatTypes.eFormatCustom }.AutomationId);
        }

        [Fact]
        public void TheCurrencyTagIsReadFromTheFirstSectionOfAFormatCode()
        {
            Assert.Equal("[$EUR-407]", CurrencySymbolItem.CurrencyTagOf("#,##0.00 [$eur-407]"));
            Assert.True(CurrencySymbolItem.TagIsFirst("[$USD] #,##0.00;#,##0.00 [$USD]"));
            Assert.False(CurrencySymbolItem.TagIsFirst("#,##0.00 [$USD];[$USD] #,##0.00"));
        }

        [Fact]
        public void AFormatCodeWithoutATagOrNoCodeAtAllHasNone()
        {
            Assert.Null(CurrencySymbolItem.CurrencyTagOf(null));
            Assert.Null(CurrencySymbolItem.CurrencyTagOf("0.00%"));
            Assert.False(CurrencySymbolItem.TagIsFirst(null));
        }
    }
}
