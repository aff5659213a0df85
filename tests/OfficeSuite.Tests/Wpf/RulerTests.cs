using System.Collections.Generic;
using OfficeSuite.Wpf.Controls.Rulers;
using Xunit;

namespace OfficeSuite.Tests.Wpf
{
    public class RulerTests
    {
        [Fact]
        public void PtToDip_ConvertsPointsToDevicePixels()
        {
            Assert.Equal(16d, DipHelper.PtToDip(12));
        }

        [Fact]
        public void RulerBorderInfo_PlacesSideBordersAlongXAndTheOthersAlongY()
        {
            Assert.Equal(10, new RulerBorderInfo(RulerBorder.Left, 10, 20, 0, 0).Position);
            Assert.Equal(10, new RulerBorderInfo(RulerBorder.Right, 10, 20, 0, 0).Position);
            Assert.Equal(20, new RulerBorderInfo(RulerBorder.Top, 10, 20, 0, 0).Position);
        }

        [Fact]
        public void RulerBorderInfo_CountsEqualValuesOnceInASet()
        {
            var borders = new HashSet<RulerBorderInfo>
            {
                new RulerBorderInfo(RulerBorder.Left, 10, 0, 1, 2),
                new RulerBorderInfo(RulerBorder.Left, 10, 99, 1, 2),
                new RulerBorderInfo(RulerBorder.Left, 10, 0, 2, 1),
            };

            Assert.Equal(2, borders.Count);
        }
    }
}
