using System.Linq;
using CommonServiceLocator;
using MiraLor.Controls.Dialogs.Trial.TrialWithoutCard;
using Xunit;

namespace OfficeSuite.Tests.Spreadsheet
{
    /// <summary>
    /// The spreadsheet's trial offer (104's go-premium-without-card dialog) on the trial data that its registrations
    /// give (016's ExcelTrialDialogData): a row for each of the spreadsheet's locked features' dialogs, which the free
    /// plan lacks and the premium plan has.
    /// </summary>
    [Collection(nameof(ServiceLocator))]
    public class TrialOfferTests
    {
        [Fact]
        public void TheTrialOfferListsTheSpreadsheetsLockedFeaturesAsPremiumOnly()
        {
            using (new TempDataHome("trial-"))
            {
                SpreadsheetApp.DIConfig.DependencyConfig.Setup();
                var offer = new GoPremiumWithoutCardDialogBaseViewModel(ServiceLocator.Current.GetInstance<ITrialDialogData>());

                string[] rows = offer.AppFeatures.Cast<AppFeature>().Select(feature => feature.DescriptionKey).ToArray();
                Assert.Contains("ProtectDocumentPremiumFeatureDialogTitle", rows);
                Assert.Contains("ConditionalFormattingPremiumFeatureDialogTitle", rows);
                Assert.Equal(rows.Length, rows.Distinct().Count());
                Assert.All(offer.FreeFeatures, cell => Assert.False(((AccessFeature)cell).HasAccess));
                Assert.All(offer.PremiumFeatures, cell => Assert.True(((AccessFeature)cell).HasAccess));
            }
        }
    }
}
