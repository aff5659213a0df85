/*
 * Drives the Go Premium prompt step for the Microsoft Store flow, built on the shared base with
 * trial availability fixed to false. Its Upgrade override records the click, then either hands off
 * to a multiple-plans step or runs a single Store purchase. On success it reports the purchase and
 * moves to the purchase-succeeded step, carrying the subscription save result and the signed-in
 * alias. Any other purchase status ends the wizard.
 */
using QuareFen.BrivoVia;
using System;
using MiraLor.Controls.Dialogs;
using MiraLor.Controls.Dialogs.GoPremium.Features;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using MiraLor.WindowsStore.GoPremiumUWP;

namespace MiraLor.WindowsStore.GoPremiumUWP.GoPremiumUWPPrompt
{
    public class MicrosoftStoreGoPremiumPromptViewModel : MicrosoftStoreGoPremiumViewModelBase
    {
        private readonly string inApp;
        private readonly bool hasMultiplePlans;
        private readonly IBrivoViaService brivoViaService;

        public MicrosoftStoreGoPremiumPromptViewModel(IStepTransition stepTransition, string defaultNavigateBackStep,
            UwpUpgrader microsoftStoreUpgrader, string inApp, IGA4Analytics ga4Analytics,
            IGeneralPremiumFeatures goPremiumFeatures, Action<string> activateWithKeyCallback,
            string dialogTypeFormat, string feature, bool hasMultiplePlans, GA4UserFlowData userFlowData,
            IBrivoViaService brivoViaService)
            : base(stepTransition, defaultNavigateBackStep, microsoftStoreUpgrader, ga4Analytics, goPremiumFeatures,
                   activateWithKeyCallback, dialogTypeFormat, feature, false, userFlowData)
        {
            this.inApp = inApp;
            this.hasMultiplePlans = hasMultiplePlans;
            this.brivoViaService = brivoViaService;
        }

        public override string Id => "GoPremiumPrompt";

        protected override string ClickedBy => "GoPremiumDialog";

        /// <summary>
        /// Because this is async void, callers cannot await it. IsBusy is set before the work and
        /// cleared after either branch, so the upgrade command stays disabled across the awaited
        /// purchase.
        /// </summary>
        protected override async void Upgrade()
        {
            IsBusy = true;

            // Elapsed time is measured from the base constructor's timestamp, so it reflects how
            // long the prompt was open before the click.
            var timeElapsedSinceDialogOpen = timeOfCreationUtc.SinceUtcNow();
            ga4Analytics.TrackPremiumHintClicked(userFlowData, isTrialAvailable: false, timeElapsedSinceDialogOpen);

            var clickedByFeature = $"Go Premium.{ClickedBy}";
            if (hasMultiplePlans)
            {
                var args = new Controls.Dialogs.TransitionArguments.UserFlowArguments(userFlowData, clickedByFeature);
                stepTransition.GoToState("MultiplePlans", args);
            }
            else
            {
                var upgradeResult = await upgrader.Upgrade(inApp, ClickedBy);
                if (upgradeResult.StorePurchaseStatus == global::Windows.Services.Store.StorePurchaseStatus.Succeeded)
                {
                    // isTrialAvailable is always false for this class because the base receives
                    // false, so offerType resolves to "upgrade".
                    var offerType = isTrialAvailable ? "regular" : "upgrade";
                    var offerTypeGa4 = new Controls.Dialogs.Trial.GA4OfferTypeEvaluator()
                        .Evaluate(isTrialAvailable);
                    var paymentPayload = upgradeResult.PaymentData.Payment.Payload;
                    ga4Analytics.TrackPurchaseSuccess(offerType, string.Empty, paymentPayload.PurchaseProduct,
                        inApp, paymentPayload.BillingPeriod, paymentPayload.TrialPeriod, userFlowData,
                        offerTypeGa4, upgradeResult.StoreProduct.IsSubscription(), false);

                    var user = brivoViaService.User;
                    // A signed-out user yields an empty alias rather than a null one in the
                    // association arguments.
                    var currentAlias = user.IsLogged ? user.CurrentAlias : string.Empty;
                    var associationArgs =
                        new Controls.Dialogs.Login.AssociateSubscription.AssociationResultArguments(upgradeResult.PaymentData.SavePaymentResult, currentAlias);
                    stepTransition.GoToState("UwpPurchaseSucceeded", associationArgs);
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
