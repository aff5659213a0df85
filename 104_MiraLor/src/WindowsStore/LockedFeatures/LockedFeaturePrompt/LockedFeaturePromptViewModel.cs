using System;
using System.Windows.Input;
using QuareFen.BrivoVia;
using MiraLor.Controls.Dialogs;
using MiraLor.Controls.Dialogs.TransitionArguments;
using MiraLor.LockedFeatures;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using MiraLor.WindowsStore.GoPremiumUWP.GoPremiumUWPPrompt;
using Prism.Commands;

namespace MiraLor.WindowsStore.LockedFeatures.LockedFeaturePrompt
{
    /// <summary>
    /// First step of the store's locked-feature wizard: the user either upgrades (through the plans
    /// step when there are several, else the featured product) or continues without the feature.
    /// </summary>
    public class LockedFeaturePromptViewModel : WizardStepViewModel
    {
        private readonly IGA4Analytics ga4Analytics;
        private readonly UwpUpgrader upgrader;
        private readonly bool hasMultiplePlans;
        private readonly string featuredInApp;
        private readonly bool isTrialAvailable;
        private readonly IBrivoViaService brivoViaService;
        private readonly GA4UserFlowData userFlowData;
        private readonly DateTime timeOfCreationUtc = DateTime.UtcNow;

        public LockedFeaturePromptViewModel(IStepTransition stepTransition, string defaultNavigateBackStep,
            LockedFeatureViewModel lockedFeature, IGA4Analytics ga4Analytics, UwpUpgrader upgrader, bool hasMultiplePlans,
            string featuredInApp, bool isTrialAvailable, TriggeredBySource triggeredBy, IBrivoViaService brivoViaService)
            : base(stepTransition, defaultNavigateBackStep)
        {
            LockedFeature = lockedFeature;
            this.ga4Analytics = ga4Analytics;
            this.upgrader = upgrader;
            this.hasMultiplePlans = hasMultiplePlans;
            this.featuredInApp = featuredInApp;
            this.isTrialAvailable = isTrialAvailable;
            this.brivoViaService = brivoViaService;
            userFlowData = new GA4UserFlowData(lockedFeature.FeatureId, triggeredBy);
            ga4Analytics.TrackPremiumHintShown(userFlowData, isTrialAvailable);
            UpgradeNowCommand = new DelegateCommand(UpgradeNow);
            ContinueCommand = new DelegateCommand(() =>
            {
                IsContinued = true;
                stepTransition.Finish();
            });
        }

        public override string Id => LockedFeatureWizardSteps.LockedFeaturePrompt;

        public LockedFeatureViewModel LockedFeature { get; }

        public ICommand UpgradeNowCommand { get; }

        public ICommand ContinueCommand { get; }

        public bool IsContinued { get; private set; }

        private async void UpgradeNow()
        {
            IsBusy = true;
            ga4Analytics.TrackPremiumHintClicked(userFlowData, isTrialAvailable, timeOfCreationUtc.SinceUtcNow());
            if (hasMultiplePlans)
            {
                stepTransition.GoToState("MultiplePlans", new UserFlowArguments(userFlowData, "LockedFeaturePrompt"));
            }
            else
            {
                var upgradeResult = await upgrader.Upgrade(featuredInApp, "LockedFeaturePrompt");
                if (upgradeResult.StorePurchaseStatus == global::Windows.Services.Store.StorePurchaseStatus.Succeeded)
                {
                    var user = brivoViaService.User;
                    stepTransition.GoToState("UwpPurchaseSucceeded",
                        new Controls.Dialogs.Login.AssociateSubscription.AssociationResultArguments(
                            upgradeResult.PaymentData.SavePaymentResult, user.IsLogged ? user.CurrentAlias : string.Empty));
                }
                else
                {
                    stepTransition.Finish();
                }
            }

            IsBusy = false;
        }
    }
}
