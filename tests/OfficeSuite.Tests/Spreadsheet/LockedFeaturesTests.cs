using System;
using System.Collections.Generic;
using MiraLor.Controls.Dialogs.TipOfTheDay;
using MiraLor.LockedFeatures;
using QuareFen.Localization.Resources;
using Spreadsheet.LockedFeatures;
using Xunit;

namespace OfficeSuite.Tests.Spreadsheet
{
    /// <summary>
    /// The spreadsheet's premium features as its locked-feature dialog reads them (016's ExcelLockedFeatures).
    /// </summary>
    public class LockedFeaturesTests
    {
        private sealed class NamedRelatedFeatures : IRelatedFeatures
        {
            public IEnumerable<string> GetRelatedFeatures(string featureId) => new[] { featureId + " related" };
        }

        private static LockedFeatureViewModel Feature(string featureId)
        {
            Assert.True(new ExcelLockedFeatures(new NamedRelatedFeatures()).TryGetFeature(featureId, out var feature));
            return feature;
        }

        [Fact]
        public void PrintingAndExportingToPdfMayGoOnWithAWatermarkWhereOtherFeaturesOnlyStop()
        {
            foreach (var featureId in new[] { "Print", "Export To PDF" })
            {
                Assert.True(Feature(featureId).ContinueOnCancel);
                Assert.Equal(SharedStrings.ContinueWithWatermark, Feature(featureId).ContinueButtonText);
            }

            var removeWatermark = Feature("RemoveWatermark");
            Assert.False(removeWatermark.ContinueOnCancel);
            Assert.Equal("PrintDocumentPremiumFeatureDialogTitle", removeWatermark.FeatureName);
            Assert.Equal(new[] { "Print related" }, removeWatermark.RelatedFeatures);
            Assert.False(Feature("Data Validation").ContinueOnCancel);
        }

        [Fact]
        public void AnUnknownFeatureIsNotLockedAndAnEmptyOneIsRefused()
        {
            var features = new ExcelLockedFeatures(new NamedRelatedFeatures());

            Assert.False(features.TryGetFeature("Autosum", out var feature));
            Assert.Null(feature);
            Assert.Throws<ArgumentNullException>(() => features.TryGetFeature(string.Empty, out _));
        }

        [Fact]
        public void TheRelatedFeaturesLeaveOutTheFeatureItselfAndAnUnmappedIdIsRefused()
        {
            var related = new ExcelRelatedFeatures();
            Assert.True(new ExcelLockedFeatures(related).TryGetFeature("Data Validation", out var validation));

            Assert.NotEmpty(validation.RelatedFeatures);
            Assert.DoesNotContain("SheetsDataValidationRelatedFeatureText", validation.RelatedFeatures);
            Assert.DoesNotContain("SheetsConditionalFormatingAndValidationRelatedFeatureText", validation.RelatedFeatures);
            Assert.Equal(related.GetRelatedFeatures("Print"), related.GetRelatedFeatures("RemoveWatermark"));
            Assert.Throws<ArgumentException>(() => related.GetRelatedFeatures("No such feature"));
        }

        [Fact]
        public void EveryTipOfTheDayBuildsWithTheSpreadsheetsRelatedFeaturesAndAStepPastTheLastHasNone()
        {
            var tips = new ExcelTipsOfTheDay(new ExcelRelatedFeatures());

            for (int step = 1; step <= 13; step++)
            {
                Assert.True(tips.TryGetTipOfTheDay(step, out TipOfTheDayViewModel tip));
                Assert.NotEmpty(tip.RelatedFeatures);
            }

            Assert.False(tips.TryGetTipOfTheDay(14, out var none));
            Assert.Null(none);
            Assert.Throws<ArgumentNullException>(() => new ExcelTipsOfTheDay(null));
        }
    }
}
