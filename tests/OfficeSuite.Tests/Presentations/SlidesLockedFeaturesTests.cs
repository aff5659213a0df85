using MiraLor.LockedFeatures;
using PowerPoint;
using Xunit;

namespace OfficeSuite.Tests.Presentations
{
    /// <summary>
    /// The presentations program's premium features (121's SlidesLockedFeatures, its App's LockedFeatures): the export to
    /// PDF that the common window gates may go on with a watermark; converting an Apple iWork presentation may not; a
    /// feature it does not hold is not found.
    /// </summary>
    public class SlidesLockedFeaturesTests
    {
        [Fact]
        public void ExportToPdfGoesOnWithAWatermarkAndTheIWorkConversionDoesNot()
        {
            SlidesLockedFeatures features = new SlidesLockedFeatures();

            Assert.True(features.TryGetFeature("Export To PDF", out LockedFeatureViewModel export));
            Assert.Equal("ExportToPdfPremiumFeatureDialogTitle", export.FeatureName);
            Assert.True(export.ContinueOnCancel);

            Assert.True(features.TryGetFeature("Convert From Apple iWork File", out LockedFeatureViewModel convert));
            Assert.Equal("ConvertAppleiWorkFilesTitle", convert.FeatureName);
            Assert.False(convert.ContinueOnCancel);

            Assert.False(features.TryGetFeature("Threaded Comment", out LockedFeatureViewModel none));
            Assert.Null(none);
        }
    }
}
