using System.Threading.Tasks;
using System.Windows.Input;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.LockedFeatures;
using MiraLor.Utils.Analytics;
using Xunit;

namespace OfficeSuite.Tests.AppMode
{
    /// <summary>
    /// The desktop and sideloaded editions' locked feature dialog (LockedFeatureDialogViewModel) as
    /// LockedFeaturesDialogService reads it back once it closes.
    /// </summary>
    public class LockedFeatureDialogTests
    {
        private sealed class OffersUpgrader : IUpgrader
        {
            public TaskCompletionSource<bool> Offers { get; } = new TaskCompletionSource<bool>();

            public string ClickedBy { get; private set; }

            public ICommand GoPremiumCommand => null;

            public Task Upgrade(string clickedBy, string inApp, string discountCode, GA4UserFlowData userFlowData, CartRedirectParams cartRedirectParams) => Task.CompletedTask;

            public Task Extend(string clickedBy, GA4UserFlowData userFlowData) => Task.CompletedTask;

            public Task BuyAddOn(string clickedBy, string inApp, GA4UserFlowData userFlowData) => Task.CompletedTask;

            public Task ShowPremiumOffers(bool isAutoPrompted, string clickedBy, GA4UserFlowData userFlowData)
            {
                ClickedBy = clickedBy;
                return Offers.Task;
            }
        }

        private static LockedFeatureDialogViewModel Dialog(IUpgrader upgrader, bool continueOnCancel) =>
            new LockedFeatureDialogViewModel(upgrader, null,
                new LockedFeatureViewModel("Print", "Print", "Printing needs premium", null, continueButtonText: "Continue", continueOnCancel: continueOnCancel),
                null, false, TriggeredBySource.PremiumFeature, null);

        [Fact]
        public void ClosedWithoutTheUpgradeAPremiumFeatureStopsUnlessTheFeatureGoesOnWithoutIt()
        {
            Assert.False(Dialog(new OffersUpgrader(), false).IsContinued);
            Assert.True(Dialog(new OffersUpgrader(), true).IsContinued);
        }

        [Fact]
        public void TheUpgradeShowsThePremiumOffersAndTheCallerWaitsForThemBeforeAskingTheLockerAgain()
        {
            var upgrader = new OffersUpgrader();
            var dialog = Dialog(upgrader, true);
            Assert.True(dialog.UpgradeFlow.IsCompleted);

            dialog.UpgradeCommand.Execute(null);

            Assert.Equal("Print", upgrader.ClickedBy);
            Assert.False(dialog.IsContinued);
            Assert.False(dialog.UpgradeFlow.IsCompleted);
            upgrader.Offers.SetResult(true);
            Assert.True(dialog.UpgradeFlow.IsCompleted);
        }
    }
}
