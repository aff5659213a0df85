using System;
using System.Collections.Generic;
using MiraLor.AppMode;
using MiraLor.Controls.Dialogs.TipOfTheDay;
using MiraLor.LockedFeatures;
using PDFCommon.LockedFeatures;
using PDFViewerApp.LockedFeatures;
using QuareFen.BrivoVia.Data;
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
            private static PurchaseInfoModel Purchase(params string[] features)
        {
            var granted = new Dictionary<string, string>();
            foreach (string feature in features)
                granted[feature] = "yes";
            return new PurchaseInfoModel(PurchaseInfoStatus.Ok, "plan", DateTime.UtcNow.AddDays(30), granted);
        }

        [Fact]
        public void AFreeUserFindsPremiumFeaturesLockedAndAPremiumOneStillNeedsTheConversionInThePlanToExport()
        {
            ApplicationMode mode = OfficeSuite.Tests.AppMode.ApplicationModeTests.Mode();
            var locker = new PdfFeatureLocker(mode);

            mode.UpdateBrivoViaPurchase(new PurchaseInfoModel(), false, null);
            Assert.True(locker.ShouldLock(PdfPremiumFeatures.SignDocument));
            Assert.True(locker.ShouldLock(PdfPremiumFeatures.ExportToWord));

            mode.UpdateBrivoViaPurchase(Purchase("MDP-W"), true, null);
            Assert.False(locker.ShouldLock(PdfPremiumFeatures.SignDocument));
            Assert.True(locker.ShouldLock(PdfPremiumFeatures.ExportToWord));

            mode.UpdateBrivoViaPurchase(Purchase("MDP-W", new global::Synchronizer.Apps.Common.SynchronizerPurchaseVerifier().PdfConvertFeature), true, null);
            Assert.False(locker.ShouldLock(PdfPremiumFeatures.ExportToWord));
        }
            [Fact]
        public void TheEditorKeepsFormsAndTextRecognitionLockedForAPremiumUserWhosePlanLacksThemAndOpensItsOtherFeatures()
        {
            ApplicationMode mode = OfficeSuite.Tests.AppMode.ApplicationModeTests.Mode();
            var locker = new PDFEditorApp.LockedFeatures.PdfExtraFeatureLocker(mode);

            mode.UpdateBrivoViaPurchase(new PurchaseInfoModel(), false, null);
            Assert.True(locker.ShouldLock(PDFCommon.LockedFeatures.Feature.CreateBlankDocument));

            mode.UpdateBrivoViaPurchase(Purchase("MDP-W"), true, null);
            Assert.False(locker.ShouldLock(PDFCommon.LockedFeatures.Feature.CreateBlankDocument));
            Assert.False(locker.ShouldLock(PdfPremiumFeatures.SignDocument));
            Assert.True(locker.ShouldLock(PDFCommon.LockedFeatures.Feature.Forms));
            Assert.True(locker.ShouldLock(PDFCommon.LockedFeatures.Feature.RecognizeText));
            Assert.True(locker.ShouldLock(PDFCommon.LockedFeatures.Feature.ExportToImage));
        }
    }
}
