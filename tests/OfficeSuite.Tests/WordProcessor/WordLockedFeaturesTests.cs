using MiraLor.LockedFeatures;
using WordApp;
using Xunit;

namespace OfficeSuite.Tests.WordProcessor
{
    /// <summary>
    /// The word processor's premium features (001's WordLockedFeatures): the locked-feature dialog of WordWindow's premium
    /// command bindings finds each feature they name; a feature it does not find is not gated at all.
    /// </summary>
    public class WordLockedFeaturesTests
    {
        [Fact]
        public void TheFeaturesThatTheWindowsPremiumCommandsNameAreLockedWithTheirTexts()
        {
            WordLockedFeatures features = new WordLockedFeatures();

            Assert.True(features.TryGetFeature("Protect Document", out LockedFeatureViewModel protect));
            Assert.Equal("ProtectDocumentPremiumFeatureDialogTitle", protect.FeatureName);
            Assert.Equal("ProtectDocumentFeatureMessage", protect.FeatureLockedMessage);
            Assert.False(protect.ContinueOnCancel);

            Assert.True(features.TryGetFeature("Threaded Comment", out LockedFeatureViewModel comments));
            Assert.Equal("ThreadedCommentsPremiumFeatureDialogTitleNew", comments.FeatureName);

            Assert.False(features.TryGetFeature("Print", out LockedFeatureViewModel none));
            Assert.Null(none);
        }
    }
}
