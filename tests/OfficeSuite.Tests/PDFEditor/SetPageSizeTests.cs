using PDFEditorApp.ViewModels;
using Xunit;
using Matrix = global::PDF.Matrix;
using Point = global::PDF.Point;
using Rect = global::PDF.Rect;

namespace OfficeSuite.Tests.PDFEditor
{
    /// <summary>
    /// The page size dialog's media box rules (092's SetPageSizeDialogViewModel.Extensions on the wrapper's Matrix).
    /// </summary>
    public class SetPageSizeTests
    {
        private static Rect Box(double width, double height) => new Rect(new Point(0, 0), new Point(width, height));

        [Fact]
        public void TheOldPageIsScaledToFitTheNewOneAndCentredInIt()
        {
            Matrix wider = Box(1224, 792).GetOldToNewMediaBoxTransformMatrix(Box(612, 792));
            Point lowerLeft = new Point(0, 0) * wider;
            Point upperRight = new Point(612, 792) * wider;
            Assert.Equal(306, lowerLeft.x, 6);
            Assert.Equal(0, lowerLeft.y, 6);
            Assert.Equal(918, upperRight.x, 6);
            Assert.Equal(792, upperRight.y, 6);

            Matrix halved = Box(306, 500).GetOldToNewMediaBoxTransformMatrix(Box(612, 792));
            Point corner = new Point(612, 792) * halved;
            Assert.Equal(306, corner.x, 6);
            Assert.Equal(396 + (500 - 396) / 2.0, corner.y, 6);
        }

        [Fact]
        public void AQuarterTurnedPageShowsItsWidthAsItsHeight()
        {
            Assert.Equal((792.0, 612.0), Box(612, 792).GetWidthAndHeight(90));
            Assert.Equal((612.0, 792.0), Box(612, 792).GetWidthAndHeight(180));
        }
    }
}
