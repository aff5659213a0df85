using DocumentLibrary;
using MiraLor.Controls;
using OfficeSuite.Localization.Resources;
using Xunit;

namespace OfficeSuite.Tests.Spreadsheet
{
    public class ChartElementNamesTests
    {
        [Fact]
        public void OnlyASecondaryAxisIsNamedByItsOrderUnlessThePrimaryNameIsAsked()
        {
            Assert.Equal(string.Empty, AxisOrderName.GetName(ChartElementInformation.AxisOrder.Primary));
            Assert.Equal(OfficeStrings.chart_primary_axis, AxisOrderName.GetName(ChartElementInformation.AxisOrder.Primary, true));
            Assert.Equal(OfficeStrings.chart_secondary_axis, AxisOrderName.GetName(ChartElementInformation.AxisOrder.Secondary));
        }

        [Fact]
        public void AnAxisOfNoKnownTypeOrOrientationGetsAnEmptyName()
        {
            Assert.Equal(OfficeStrings.chart_date_axis, AxisTypeName.GetName(ChartElementInformation.AxisType.Date));
            Assert.Equal(string.Empty, AxisTypeName.GetName(ChartElementInformation.AxisType.Invalid));
            Assert.Equal(string.Empty, OrientationName.GetName(ChartElementInformation.Orientation.Invalid));
        }
    }
}
