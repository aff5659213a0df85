using System.IO;
using DocumentLibrary;
using Xunit;

namespace OfficeSuite.Tests.Presentations
{
    /// <summary>
    /// A new presentation (SlidesDocumentViewModel.New, PowerPointViewModel.Load) is created by the engine's
    /// PowerPointDocument, here on its stand-in (stubs/DocumentEngine). Neither view model loads under Mono (104's
    /// OfficeDocumentViewModel and PowerPointViewModel have WPF members), so the test makes Load's calls on the document:
    /// the engine creates the presentation, which Load then takes with its editors.
    /// </summary>
    public class NewPresentationTests
    {
        [Fact]
        public void TheEngineCreatesANewPresentationWithItsEditors()
        {
            using (var document = new PowerPointDocument())
            {
                Assert.True(document.createNew(Path.GetTempPath()));
                Assert.NotNull(document.getShapesEditor());
                Assert.NotNull(document.getInkEditor());
                Assert.False(document.isModified());
            }
        }

        /// <summary>
        /// The view model's SlideCount, SlideSize, AddSlide and DeleteSlide read and edit the presentation through these
        /// calls (the size through 074's SizeF).
        /// </summary>
        [Fact]
        public void ANewPresentationHasOneSlideOfItsSizeAndInsertionsAndDeletionsAreCounted()
        {
            using (var document = new PowerPointDocument())
            {
                document.createNew(Path.GetTempPath());
                using (SizeF size = document.getSlideSize())
                {
                    Assert.True(size.width > 0 && size.height > 0);
                }

                Assert.Equal(1, document.getSlidesCount());
                document.insertSlide(1);
                Assert.Equal(2, document.getSlidesCount());
                using (var selection = new SlideSelection(1))
                {
                    document.deleteSlides(selection);
                }

                Assert.Equal(1, document.getSlidesCount());
            }
        }
    }
}
