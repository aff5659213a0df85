using CommonServiceLocator;
using MiraLor;
using MiraLor.Controls.Dialogs.GoPremium.FunctionalitySupport;
using MiraLor.FileOpening;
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
        /// Export to PDF (the export page's command and the Save As to PDF) and Print ask the program's locked-feature
        /// dialog service, which shows the dialog for a feature of the program's list that the locker locks: so a free
        /// user gets it, and may go on with the watermark (which the engine draws while the locker locks the feature), as
        /// the spreadsheet's user does. A PDF or an Apple iWork document that the word processor opens goes to 104's
        /// OfficeOpenFileConverter first (MSWindow asks it), which converts them on the formats of the word processor's id
        /// and asks their conversion's lock, whose dialog is built from the program's list: still locked after it, the
        /// conversion ends cancelled and nothing opens. The window, the dialogs and the start that sets the program's id
        /// are WPF, which Mono does not load.
        /// </summary>
        [Fact]
        public void ExportToPdfPrintAndTheConversionsOnOpenShowTheLockedFeatureDialogToAFreeUser()
        {
            var formats = new OfficeConversionFormats(ApplicationID.Documents);
            Assert.NotNull(formats.ConvertFromPdfFormat);
            Assert.Contains(".pages", formats.AppleiWorkFileExtensions);

            using (new TempDataHome("word-export-"))
            {
                var locator = DocumentFramework.DocumentProgramsStartTests.Setup("Documents");
                Assert.True(locator.GetInstance<MiraLor.AppMode.ApplicationMode>().IsFree);
                Assert.True(locator.GetInstance<IFunctionalitySupport>().SupportsConvert);
                foreach (string featureId in new[] { "Convert From PDF", "Convert From Apple iWork File" })
                {
                    Assert.True(locator.GetInstance<ILockedFeatures>().TryGetFeature(featureId, out _), featureId);
                    Assert.True(locator.GetInstance<IFeatureLocker>().ShouldLock(featureId), featureId);
                }

                Assert.True(locator.GetInstance<ILockedFeatures>().TryGetFeature("Export To PDF", out LockedFeatureViewModel export));
                Assert.True(export.ContinueOnCancel);
                Assert.True(locator.GetInstance<IFeatureLocker>().ShouldLock("Export To PDF"));

                Assert.True(locator.GetInstance<ILockedFeatures>().TryGetFeature("Print", out LockedFeatureViewModel print));
                Assert.True(print.ContinueOnCancel);
                Assert.True(locator.GetInstance<IFeatureLocker>().ShouldLock("Print"));
            }
        }
    }
}
