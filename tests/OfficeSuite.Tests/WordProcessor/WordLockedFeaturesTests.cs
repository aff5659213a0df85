using CommonServiceLocator;
using MiraLor.LockedFeatures;
using WordApp;
using Xunit;

namespace OfficeSuite.Tests.WordProcessor
{
    /// <summary>
    /// The word processor's premium features (001's WordLockedFeatures): the locked-feature dialog of WordWindow's premium
    /// command bindings finds each feature they name; a feature it does not find is not gated at all.
    /// </summary>
    [Collection(nameof(ServiceLocator))]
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

            Assert.False(features.TryGetFeature("Insert Table", out LockedFeatureViewModel none));
            Assert.Null(none);
        }

        /// <summary>
        /// Export to PDF (the window's premium binding and the Save As to PDF) asks the program's locked-feature dialog
        /// service, which shows the dialog for a feature of the program's list that the locker locks: so a free user
        /// gets it, and may go on with the watermark, as the spreadsheet's user does.
        /// </summary>
        [Fact]
        public void ExportToPdfShowsTheLockedFeatureDialogToAFreeUser()
        {
            using (new TempDataHome("word-export-"))
            {
                var locator = DocumentFramework.DocumentProgramsStartTests.Setup("Documents");
                Assert.True(locator.GetInstance<MiraLor.AppMode.ApplicationMode>().IsFree);

                Assert.True(locator.GetInstance<ILockedFeatures>().TryGetFeature("Export To PDF", out LockedFeatureViewModel export));
                Assert.True(export.ContinueOnCancel);
                Assert.True(locator.GetInstance<IFeatureLocker>().ShouldLock("Export To PDF"));
            }
        }
    }
}
