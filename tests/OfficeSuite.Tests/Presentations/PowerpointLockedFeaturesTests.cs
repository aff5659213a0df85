using CommonServiceLocator;
using MiraLor.LockedFeatures;
using PowerPoint;
using Xunit;

namespace OfficeSuite.Tests.Presentations
{
    /// <summary>
    /// The presentations program's premium features (121's PowerpointLockedFeatures, its App's LockedFeatures): the export to
    /// PDF that the common window gates may go on with a watermark; converting an Apple iWork presentation may not; a
    /// feature it does not hold is not found. The features that the locked tabs' items name (Design and Slide Master:
    /// Themes, Review: Inking, Slide Show: Presenter View) are held, and locked for a free user under the program's own
    /// registrations, so that their items show the locked-feature dialog first.
    /// </summary>
    [Collection(nameof(ServiceLocator))]
    public class PowerpointLockedFeaturesTests
    {
        [Fact]
        public void ExportToPdfGoesOnWithAWatermarkAndTheIWorkConversionDoesNot()
        {
            PowerpointLockedFeatures features = new PowerpointLockedFeatures();

            Assert.True(features.TryGetFeature("Export To PDF", out LockedFeatureViewModel export));
            Assert.Equal("ExportToPdfPremiumFeatureDialogTitle", export.FeatureName);
            Assert.True(export.ContinueOnCancel);

            Assert.True(features.TryGetFeature("Convert From Apple iWork File", out LockedFeatureViewModel convert));
            Assert.Equal("ConvertAppleiWorkFilesTitle", convert.FeatureName);
            Assert.False(convert.ContinueOnCancel);

            Assert.False(features.TryGetFeature("Threaded Comment", out LockedFeatureViewModel none));
            Assert.Null(none);
        }

        /// <summary>
        /// The window's Export to PDF (its PremiumFeatureCommandBinding "Export To PDF"), the slide show's pen (Inking) and
        /// Insert's Online Pictures (093's OnlineGallery.ShowGallery, "Insert Online Picture") ask the locked-feature
        /// dialog service, which the program builds on its registered locked features: for a free user the feature is
        /// there and locked, so the dialog shows (the dialog itself is WPF, which Mono lacks); a feature that is not there
        /// would show none and let the user through.
        /// </summary>
        [Fact]
        public void AFreeUsersExportToPdfSlideShowPenAndOnlinePicturesMeetTheLockedFeatureDialog()
        {
            using (new TempDataHome("slides-export-"))
            {
                var locator = DocumentFramework.DocumentProgramsStartTests.Setup("Slides");
                var features = locator.GetInstance<ILockedFeatures>();

                foreach (string featureId in new[] { "Export To PDF", PowerpointLockedFeatures.Inking, "Insert Online Picture" })
                {
                    Assert.True(features.TryGetFeature(featureId, out _), featureId);
                    Assert.True(locator.GetInstance<IFeatureLocker>().ShouldLock(featureId), featureId);
                }
            }
        }

        [Fact]
        public void TheLockedTabsItemsAreLockedForAFreeUser()
        {
            using (new TempDataHome("slides-premium-"))
            {
                var locator = DocumentFramework.DocumentProgramsStartTests.Setup("Slides");
                Assert.True(locator.GetInstance<MiraLor.AppMode.ApplicationMode>().IsFree);
                var features = new PowerpointLockedFeatures();

                foreach (string featureId in new[] { PowerpointLockedFeatures.Themes, PowerpointLockedFeatures.Inking, PowerpointLockedFeatures.PresenterView })
                {
                    Assert.True(features.TryGetFeature(featureId, out LockedFeatureViewModel feature), featureId);
                    Assert.False(feature.ContinueOnCancel);
                    Assert.True(locator.GetInstance<IFeatureLocker>().ShouldLock(featureId), featureId);
                }
            }
        }
    }
}
