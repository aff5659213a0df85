/*
 * Shared base for the Microsoft Store feature-comparison step, whose Continue buys the selected
 * plan and moves the wizard on. It keeps the upgrader that performs the Store purchase and a
 * dialog type format string for derived steps. Continue marks the step busy, records the premium
 * click in analytics, then awaits the Store purchase. Wizard state changes only when the purchase
 * status is Succeeded. Any other status leaves the user on this step with the busy flag cleared.
 */
using System.Threading.Tasks;
using MiraLor.Controls.Dialogs;
using MiraLor.Controls.Dialogs.DialogStepTransitions;
using MiraLor.Controls.Dialogs.GoPremium.Features;
using MiraLor.Controls.Dialogs.Login.AssociateSubscription;
using MiraLor.Controls.Dialogs.Trial.TrialAvailability;
using MiraLor.BrivoVia;
using MiraLor.TagManager.Providers;
using MiraLor.Utils.Analytics;
using MiraLor.WindowsStore.GoPremiumUWP.GoPremiumUWPPrompt;
using QuareFen.Core.Contracts.Interfaces;
using Windows.Services.Store;
using PDFEditorApp.Dialogs.MultiplePlans;
using PDFEditorApp.Dialogs.MultiplePlans.Plans;

namespace PDFEditorApp.WindowsStore.GoPremium
{
    internal abstract class UwpFeaturesViewModelBase : FeaturesViewModelBase
    {
        protected readonly UwpUpgrader upgrader;
        protected readonly string dialogTypeFormat;

        protected UwpFeaturesViewModelBase(IStepTransition stepTransition, IGeneralPremiumFeatures generalPremiumFeatures, IPdfExtraPlanInfo ultimate, IPdfExtraPlanInfo premium, IPdfExtraPlanInfo oneOff, ITrialAvailability trialAvailability, IGA4Analytics ga4Analytics, ILogger logger, string clickedBy, GA4UserFlowData userFlowData, UwpUpgrader upgrader, string dialogTypeFormat, ITagManagerBoolProvider tagManagerBoolProvider)
            : base(stepTransition, generalPremiumFeatures, ultimate, premium, oneOff, trialAvailability, ga4Analytics, logger, clickedBy, userFlowData, tagManagerBoolProvider)
        {
            this.upgrader = upgrader;
            this.dialogTypeFormat = dialogTypeFormat;
        }

        public override string OneOffDisplayName => "Lifetime";

        protected override async Task Continue()
        {
            IsBusy = true;
            // SelectedPlan must be a UwpPdfExtraPlanInfo, because the trial data and the in-app
            // token are read from that type.
            var selectedPlan = (UwpPdfExtraPlanInfo)SelectedPlan;
            // A trial counts only when trials are available in general and the chosen plan also
            // offers one. For example, a plan that has a trial while isTrialAvailable is false
            // goes down the purchase-succeeded path.
            var trialAvailableAndActivated = isTrialAvailable && selectedPlan.IsTrialAvailable;

            ga4Analytics.TrackPremiumClicked(userFlowData, trialAvailableAndActivated);

            var result = await upgrader.Upgrade(selectedPlan.InApp, clickedBy);
            if (result.StorePurchaseStatus == StorePurchaseStatus.Succeeded)
            {
                if (trialAvailableAndActivated)
                {
                    var arguments = new MiraLor.Controls.Dialogs.TransitionArguments.TrialStartedArguments(selectedPlan.TrialDurationMicrosoftStore, selectedPlan.TrialPeriodMicrosoftStore);
                    stepTransition.GoToState("TrialStarted", arguments);
                }
                else
                {
                    var user = BrivoVia.Instance.User;

                    // A signed-out user gets an empty alias rather than a null one.
                    string alias = (user.IsLogged) ? user.CurrentAlias : string.Empty;
                    var arguments = new AssociationResultArguments(result.PaymentData.SavePaymentResult, alias);
                    stepTransition.GoToState("UwpPurchaseSucceeded", arguments);
                }
            }
            IsBusy = false;
        }
    }
}
