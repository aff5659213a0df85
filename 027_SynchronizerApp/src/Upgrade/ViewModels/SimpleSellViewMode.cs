/*
 * Runs one wizard step that offers two store purchases: extending the current plan or buying a
 * monthly subscription. Both commands call Upgrade with an in-app id, and IsBusy disables both
 * while a purchase runs. After a successful store purchase, the step records analytics and moves
 * to "UwpPurchaseSucceeded" when the payment was saved, or to "AssociateSubscriptionFailed" when
 * it was not. Any other purchase status finishes the wizard.
 */
using MiraLor.Controls.Dialogs;
using MiraLor.Controls.Dialogs.Trial.TrialAvailability;
using MiraLor.Controls.Dialogs.TransitionArguments;
using MiraLor.Utils.Analytics;
using MiraLor.WindowsStore.GoPremiumUWP.GoPremiumUWPPrompt;
using QuareFen.BrivoVia.Login;
using Prism.Commands;
using Synchronizer.Tools.Utils.Controls.Dialogs.Purchase.ExtendPlan;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Windows.Services.Store;

namespace SynchronizerApp.Upgrade.ViewModels
{
    public class SimpleSellViewMode : ExtendPlanBaseViewModel
    {
        private const string ExtendViaSimpleSellClickedBy = "Extend via simple sell";

        private readonly UwpUpgrader upgrader;
        private readonly User currentUser;
        private readonly IGA4Analytics ga4Analytics;
        private readonly ITrialAvailability trialAvailability;
        private readonly GA4UserFlowData userFlowData;

        private readonly DelegateCommand extendPlanCommand;
        private readonly DelegateCommand buyMonthlySubscriptionCommand;

        public override string Id { get; } = "SimpleSellPrompt";

        public SimpleSellViewMode(
            IStepTransition stepTransition,
            string defaultNavigateBackStep,
            UwpUpgrader upgrader,
            User currentUser,
            TelreZoPlanInfo planInfo,
            TelreZoPlanInfo monthlyPlanInfo,
            IGA4Analytics ga4Analytics,
            ITrialAvailability trialAvailability,
            GA4UserFlowData userFlowData)
            : base(stepTransition, defaultNavigateBackStep, planInfo)
        {
            this.upgrader = upgrader;
            this.currentUser = currentUser;
            MonthlyPlanInfo = monthlyPlanInfo;
            this.ga4Analytics = ga4Analytics;
            this.trialAvailability = trialAvailability;
            this.userFlowData = userFlowData;

            extendPlanCommand = new DelegateCommand(
                async () => await Upgrade(PlanInfo.InApp),
                () => !IsBusy);
            extendPlanCommand.ObservesProperty(() => IsBusy);

            buyMonthlySubscriptionCommand = new DelegateCommand(
                async () => await Upgrade(MonthlyPlanInfo?.InApp ?? string.Empty),
                () => !IsBusy);
            buyMonthlySubscriptionCommand.ObservesProperty(() => IsBusy);
        }

        public override ICommand ExtendPlanCommand => extendPlanCommand;

        public ICommand BuyMonthlySubscriptionCommand => buyMonthlySubscriptionCommand;

        public TelreZoPlanInfo MonthlyPlanInfo { get; }

        private async Task Upgrade(string inApp)
        {
            IsBusy = true;

            var upgradeResult = await upgrader.Upgrade(inApp, ExtendViaSimpleSellClickedBy);

            // Only Succeeded counts as success; any other status ends the wizard through Finish,
            // and no purchase analytics are sent.
            if (upgradeResult.StorePurchaseStatus is StorePurchaseStatus.Succeeded)
            {
                ga4Analytics.TrackPurchaseSuccess(
                    upgradeResult,
                    PlanInfo.InApp,
                    trialAvailability.IsTrialAvailable,
                    userFlowData);
                // ProfileContext carries the current alias to the next step; the
                // AssociateSubscriptionFailed step reads it back as ProfileContext.Alias.
                var profileContext = new ProfileContext(currentUser.CurrentAlias);
                // The payment status must be exactly "ok". A missing PaymentData or
                // SavePaymentResult yields null, which routes to the failure step.
                if (upgradeResult.PaymentData?.SavePaymentResult?.Status == "ok")
                {
                    stepTransition.GoToState("UwpPurchaseSucceeded", profileContext);
                }
                else
                {
                    stepTransition.GoToState("AssociateSubscriptionFailed", profileContext);
                }
            }
            else
            {
                stepTransition.Finish();
            }

            IsBusy = false;
        }
    }
}
