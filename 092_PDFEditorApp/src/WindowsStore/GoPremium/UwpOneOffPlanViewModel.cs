/*
 * Plan view model for the one-off lifetime purchase in the Store flow. Continue buys the plan's
 * in-app product through UwpUpgrader. On a succeeded purchase it moves the wizard either to the
 * trial-started step or to the purchase-succeeded step, passing the payment-save result and the
 * current login. Any other outcome leaves the wizard on this step.
 */
using MiraLor.Controls.Dialogs;
using MiraLor.Controls.Dialogs.DialogStepTransitions;
using MiraLor.Controls.Dialogs.Login.AssociateSubscription;
using MiraLor.Controls.Dialogs.Login.Bag;
using MiraLor.Controls.Dialogs.TransitionArguments;
using MiraLor.BrivoVia;
using MiraLor.Utils.Analytics;
using MiraLor.WindowsStore;
using MiraLor.WindowsStore.GoPremiumUWP.GoPremiumUWPPrompt;
using PDFEditorApp.Dialogs.MultiplePlans.Plans;
using Windows.Services.Store;

namespace PDFEditorApp.WindowsStore.GoPremium
{
    class UwpOneOffPlanViewModel : OneOffPlanViewModelBase
    {
        private readonly UwpUpgrader upgrader;

        public UwpOneOffPlanViewModel(
            IStepTransition stepTransition, 
            UwpPdfExtraPlanInfo oneOff, 
            UwpUpgrader upgrader,
            IGA4Analytics ga4Analytics, 
            string clickedBy, 
            GA4UserFlowData userFlowData) 
            : base(stepTransition, oneOff, ga4Analytics, clickedBy, userFlowData)
        {
            this.upgrader = upgrader;
        }

        /// <summary>
        /// The one-off plan is fixed at a single account.
        /// </summary>
        public override int NumberOfAccounts => 1;

        public override string PlanDisplayName => "Lifetime";

        /// <summary>
        /// This is async void, so callers cannot await it and IsBusy is the only progress signal.
        /// </summary>
        protected override async void Continue()
        {
            IsBusy = true;

            // The cast needs OneOff to be the UwpPdfExtraPlanInfo given to the constructor,
            // because it supplies the in-app product and the trial data.
            var selectedPlan = (UwpPdfExtraPlanInfo) OneOff;

            // The click is tracked before the store call, so it is recorded whatever the purchase
            // outcome.
            ga4Analytics.TrackPremiumClicked(userFlowData, selectedPlan.IsTrialAvailable);

            UwpUpgradeResult result = await upgrader.Upgrade(selectedPlan.InApp, clickedBy);

            // Any status other than Succeeded skips both transitions and only clears IsBusy.
            if (result.StorePurchaseStatus == StorePurchaseStatus.Succeeded)
            {
                if (selectedPlan.IsTrialAvailable)
                {
                    var trialStartedArguments = new TrialStartedArguments(selectedPlan.TrialDurationMicrosoftStore,
                        selectedPlan.TrialPeriodMicrosoftStore);
                    stepTransition.GoToState("TrialStarted", trialStartedArguments);
                }
                else
                {
                    var user = BrivoVia.Instance.User;
                    // A user who is not logged in gets an empty login rather than null.
                    var login = user.IsLogged ? user.CurrentAlias : string.Empty;

                    var associationArgs = new AssociationResultArguments(result.PaymentData.SavePaymentResult, login);
                    stepTransition.GoToState("UwpPurchaseSucceeded", associationArgs);
                }
            }

            IsBusy = false;
        }
    }
}
