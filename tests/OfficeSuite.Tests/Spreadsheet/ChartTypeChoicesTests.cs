using DocumentLibrary;
using OfficeSuite.Localization.Resources;
using QuareFen.Localization.Resources;
using Spreadsheet.Descriptors;
using Xunit;

namespace OfficeSuite.Tests.Spreadsheet
{
    public class ChartTypeChoicesTests
    {
        [Fact]
        public void EachChartTypeInThePickerIsNamedByItsOwnString()
        {
            Assert.Equal(OfficeStrings.COLUMN_STACKED_PERCENT_3D, InsertTypeDescriptor.GetDescription(InsertType.COLUMN_STACKED_PERCENT_3D));
            Assert.Equal(OfficeStrings.STOCK_VOHLC, InsertTypeDescriptor.GetDescription(InsertType.STOCK_VOHLC));
            Assert.Equal(SharedStrings.LINE, InsertTypeDescriptor.GetDescription(InsertType.LINE));
        }

        [Fact]
        public void AChartTypeWithoutANameInThePickerGetsAnEmptyOne()
        {
            Assert.Equal(string.Empty, InsertTypeDescriptor.GetDescription(InsertType.COMBO));
        }
    }
}
