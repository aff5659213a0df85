using MiraLor.Controls.Dialogs.TipOfTheDay;
using MiraLor.LockedFeatures;
using PDFCommon.LockedFeatures;
using PDFViewerApp.LockedFeatures;
using Xunit;

namespace OfficeSuite.Tests.PDF
{
    /// <summary>
    /// The PDF features that a free user is offered the premium dialog for (119's PdfLockedFeatures), with the viewer's
    /// related features (118's PdfViewerRelatedFeatures).
    /// </summary>
    public class PdfLockedFeaturesTests
    {
        private static LockedFeatureViewModel Feature(string featureId)
        {
            Assert.True(new PdfLockedFeatures(new PdfViewerRelatedFeatures()).TryGetFeature(featureId, out var feature));
            return feature;
        }

        [Fact]
        public void OnlyPrintingMayGoOnWithAWatermarkAndTheViewerOffersNoWatermarkFreePrintingInstead()
        {
            var print = Feature("Print");
            Assert.True(print.ContinueOnCancel);
            Assert.Equal("PrintDocumentPremiumFeatureDialogTitle", print.FeatureName);
            Assert.DoesNotContain("PdfPrintWithoutWatermarkRelatedFeaturesText", print.RelatedFeatures);

            var removeWatermark = Feature("RemoveWatermark");
            Assert.False(removeWatermark.ContinueOnCancel);
            Assert.Equal(print.RelatedFeatures, removeWatermark.RelatedFeatures);
            Assert.False(Feature("Sign Document").ContinueOnCancel);

            Assert.False(new PdfLockedFeatures(new PdfViewerRelatedFeatures()).TryGetFeature("Zoom", out var zoom));
            Assert.Null(zoom);
        }

        [Fact]
        public void EveryTipOfTheDayNamesAFeatureThatTheViewerHasRelatedFeaturesFor()
        {
            var tips = new PdfTipsOfTheDay(new PdfViewerRelatedFeatures());

            for (int step = 1; step <= 9; step++)
            {
                Assert.True(tips.TryGetTipOfTheDay(step, out TipOfTheDayViewModel tip));
                Assert.NotEmpty(tip.RelatedFeatures);
            }

            Assert.False(tips.TryGetTipOfTheDay(10, out var none));
            Assert.Null(none);
        }
    }
}
