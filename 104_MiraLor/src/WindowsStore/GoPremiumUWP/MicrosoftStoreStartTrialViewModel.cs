/*
 * Handles the trial offer step of the Go Premium wizard. Its Upgrade action records the click for
 * analytics. It then either hands off to the MultiplePlans step with the flow data and a formatted
 * click source, or buys the single configured in-app directly through the upgrader. A successful
 * purchase is reported to analytics with payment and store product details and leads to the
 * TrialStarted step, which receives the trial length. Any other store status closes the wizard.
 */
using System;
using MiraLor.Controls.Dialogs;
using MiraLor.Controls.Dialogs.GoPremium.Features;
using MiraLor.Controls.Dialogs.TransitionArguments;
using MiraLor.Controls.Dialogs.Trial;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using MiraLor.WindowsStore.GoPremiumUWP.GoPremiumUWPPrompt;
using OfficeSuite.BrivoVia.Data.SavePayment;
using Windows.Services.Store;

namespace MiraLor.WindowsStore.GoPremiumUWP
{
    public class MicrosoftStoreStartTrialViewModel : MicrosoftStoreGoPremiumViewModelBase
    {
        private readonly string inApp;
        private readonly bool hasMultiplePlans;

        public MicrosoftStoreStartTrialViewModel(
            IStepTransition stepTransition,
            string defaultNavigateBackStep,
            string inApp,
            UwpUpgrader microsoftStoreUpgrader,
            IGA4Analytics ga4Analytics,
            IGeneralPremiumFeatures goPremiumFeatures,
            Action<string> activateWithKeyCallback,
            string dialogTypeFormat,
            string feature,
            bool hasMultiplePlans,
            GA4UserFlowData userFlowData)
            : base(stepTransition, defaultNavigateBackStep, microsoftStoreUpgrader, ga4Analytics,
                  goPremiumFeatures, activateWithKeyCallback, dialogTypeFormat, feature,
                  isTrialAvailable: true, userFlowData)
        {
            this.inApp = inApp;
            this.hasMultiplePlans = hasMultiplePlans;
        }

        public override string Id => "StartTrial";

        protected override string ClickedBy => "TrialStartDialog";

        /// <summary>
        /// IsBusy is raised for the whole action and cleared at the end, after whichever branch
        /// ran.
        /// </summary>
        protected override async void Upgrade()
        {
            IsBusy = true;

            // The time elapsed since this step was created goes into the click event.
            var timeFromCreation = timeOfCreationUtc.SinceUtcNow();
            ga4Analytics.TrackPremiumHintClicked(userFlowData, isTrialAvailable: true, timeFromCreation);
            // For example, this gives "Go Premium Trial.TrialStartDialog", which the plans step
            // receives as its click source.
            string clickedBy = string.Format("Go Premium Trial.{0}", ClickedBy);
            
            // With several plans configured, choosing the product is left to the MultiplePlans
            // step, so no purchase happens in this branch.
            if (hasMultiplePlans)
            {
                var userFlowArguments = new UserFlowArguments(userFlowData, clickedBy);
                stepTransition.GoToState("MultiplePlans", userFlowArguments);
            }
            else
            {
                var upgradeResult = await upgrader.Upgrade(inApp, ClickedBy);

                // Only Succeeded leads on. NotPurchased, NetworkError and other statuses fall
                // through to Finish.
                if (upgradeResult.StorePurchaseStatus == StorePurchaseStatus.Succeeded)
                {
                    // offerType and offerTypeForEvent both derive from the same isTrialAvailable
                    // flag, one as a plain string and one through the evaluator.
                    string offerType = isTrialAvailable ? "regular" : "upgrade";
                    var offerTypeForEvent = new GA4OfferTypeEvaluator().Evaluate(isTrialAvailable);
                    PaymentPayload paymentPayload = upgradeResult.PaymentData.Payment.Payload;
                    ga4Analytics.TrackPurchaseSuccess(
                        offerType, 
                        string.Empty,
                        paymentPayload.PurchaseProduct,
                        inApp,
                        paymentPayload.BillingPeriod,
                        paymentPayload.TrialPeriod,
                        userFlowData,
                        offerTypeForEvent,
                        upgradeResult.StoreProduct.IsSubscription(),
                        upgradeResult.StoreProduct.IsTrial());

                    // The trial unit and length read from the store product become the arguments
                    // that TrialStarted uses to build its message.
                    var args = new TrialStartedArguments(upgradeResult.StoreProduct.GetTrialPeriodUnit(), upgradeResult.StoreProduct.GetTrialPeriod());
                    stepTransition.GoToState("TrialStarted", args);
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
