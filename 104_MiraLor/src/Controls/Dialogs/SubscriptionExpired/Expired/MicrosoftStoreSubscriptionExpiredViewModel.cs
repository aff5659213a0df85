/*
 * Drives the subscription-expired step of a wizard. It lists premium features and records
 * analytics when the step is shown and when upgrade is clicked. On upgrade, it either hands off to
 * a plan-selection step or runs a single Store purchase itself. The constructor snapshots trial
 * availability and the creation time, builds the GA4 flow data and the commands, then reports the
 * hint as shown. Upgrade moves to the next step by id through the step transition, or finishes the
 * wizard; activation finishes the wizard and opens a separate key dialog.
 */
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using QuareFen.BrivoVia;
using MiraLor.Controls.Dialogs.Login.Bag;
using MiraLor.DialogServices;
using MiraLor.DialogServices.Parameters;
using MiraLor.TagManager.Providers.ViewMode;
using MiraLor.WindowsStore.GoPremiumUWP.GoPremiumUWPPrompt;
using MiraLor.WindowsStore.GoPremiumUWP.MultiplePlans;
using MiraLor.WindowsStore.GoPremiumUWP.UwpTrial;
using OfficeSuite.TagManager.StoreInApp;
using Windows.Services.Store;
using MiraLor.Controls.Dialogs.GoPremium.Features;
using MiraLor.Controls.Dialogs.Login.AssociateSubscription;
using MiraLor.Controls.Dialogs.SubscriptionExpired;
using MiraLor.Controls.Dialogs.TransitionArguments;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using MiraLor.WindowsStore;
using MiraLor.WindowsStore.GoPremiumUWP.UwpPurchase;
using OfficeSuite.BrivoVia.Data.SavePayment;
using MiraLor.Controls.Dialogs.Trial;
using MiraLor.Controls.Dialogs.Trial.TrialAvailability;

namespace MiraLor.Controls.Dialogs.SubscriptionExpired.Expired
{
    public class MicrosoftStoreSubscriptionExpiredViewModel : WizardStepViewModel
    {
        private readonly IGA4Analytics ga4Analytics;
        private readonly UwpUpgrader upgrader;
        private readonly bool hasMultiplePlans;
        private readonly string inApp;
        private readonly IDialogsService dialogsService;
        private readonly IBrivoViaService brivoViaService;
        private DelegateCommand activateCommand;
        private DelegateCommand upgradeNowCommand;
        private GA4UserFlowData userFlowData;
        /// <summary>
        /// Read once at construction, so later changes in trial availability do not reach this
        /// step's analytics or offer type.
        /// </summary>
        private bool isTrialAvailable;
        /// <summary>
        /// Used by the click event to report how long the step was shown before upgrade was
        /// clicked.
        /// </summary>
        private DateTime timeOfCreationUtc;

        public MicrosoftStoreSubscriptionExpiredViewModel(IStepTransition stepTransition, string defaultNavigateBackStep, IGeneralPremiumFeatures goPremiumFeatures, IGA4Analytics ga4Analytics, UwpUpgrader upgrader, bool hasMultiplePlans, string inApp, IDialogsService dialogsService, ITrialAvailability trialAvailability, IBrivoViaService brivoViaService) : base(stepTransition, defaultNavigateBackStep)
        {
            this.ga4Analytics = ga4Analytics;
            Features = goPremiumFeatures.GetFeatures();
            this.upgrader = upgrader;
            this.hasMultiplePlans = hasMultiplePlans;
            this.inApp = inApp;
            this.dialogsService = dialogsService;
            timeOfCreationUtc = DateTime.UtcNow;
            isTrialAvailable = trialAvailability.IsTrialAvailable;
            this.brivoViaService = brivoViaService;

            // The same flow data object goes to the shown, clicked and purchase events and to the
            // MultiplePlans step, so they all report one source.
            userFlowData = new GA4UserFlowData("Comparison table", TriggeredBySource.WYE);
            InitCommands();

            ga4Analytics.TrackPremiumHintShown(userFlowData, isTrialAvailable);
        }

        public override string Id => "SubscriptionExpired";
        public IEnumerable<MiraLor.Controls.Dialogs.GoPremium.Features.FeatureViewModel> Features { get; }

        public ICommand ActivateCommand => activateCommand;

        public ICommand UpgradeNowCommand => upgradeNowCommand;

        private async void Upgrade()
        {
            // Raising IsBusy disables UpgradeNowCommand through its CanExecute, so a second click
            // cannot start another purchase while this one awaits.
            IsBusy = true;

            ga4Analytics.TrackPremiumHintClicked(userFlowData, isTrialAvailable, timeOfCreationUtc.SinceUtcNow());

            // With several plans the choice is left to the MultiplePlans step, which gets the flow
            // data and click source; no purchase happens here.
            if (hasMultiplePlans)
            {
                var args = new UserFlowArguments(userFlowData, clickedBy: "GoPremiumExpired");
                stepTransition.GoToState("MultiplePlans", args);
            }
            else
            {
                UwpUpgradeResult result = await upgrader.Upgrade(inApp, "GoPremiumExpired");
                // Any status other than Succeeded, such as a cancelled or failed purchase, falls
                // to the else branch and finishes the wizard.
                if (result.StorePurchaseStatus == StorePurchaseStatus.Succeeded)
                {
                    // For example, with a trial available the event reports "regular"; without one
                    // it reports "upgrade".
                    string offerType = isTrialAvailable ? "regular" : "upgrade";
                    string inAppsProductId = "";

                    GA4OfferTypeEvaluator evaluator = new();
                    string gaOfferType = evaluator.Evaluate(isTrialAvailable);

                    PaymentPayload paymentPayload = result.PaymentData.Payment.Payload;

                    ga4Analytics.TrackPurchaseSuccess(
                        offerType,
                        inAppsProductId,
                        paymentPayload.PurchaseProduct,
                        inApp,
                        paymentPayload.BillingPeriod,
                        paymentPayload.TrialPeriod,
                        userFlowData,
                        gaOfferType,
                        result.StoreProduct.IsSubscription(),
                        result.StoreProduct.IsTrial());

                    // A trial purchase goes to TrialStarted with the product's trial unit and
                    // length; any other purchase goes to the success step with the save-payment
                    // result.
                    if (result.StoreProduct.IsTrial())
                    {
                        var args = new TrialStartedArguments(result.StoreProduct.GetTrialPeriodUnit(), result.StoreProduct.GetTrialPeriod());
                        stepTransition.GoToState("TrialStarted", args);
                    }
                    else
                    {
                        User user = brivoViaService.User;
                        // A logged-out user gets an empty alias rather than null.
                        string alias = user.IsLogged ? user.CurrentAlias : string.Empty;
                        var args = new AssociationResultArguments(result.PaymentData.SavePaymentResult, alias);
                        stepTransition.GoToState("UwpPurchaseSucceeded", args);
                    }
                }
                else
                {
                    stepTransition.Finish();
                }
            }

            // Reached on every branch that returns normally, including after the MultiplePlans
            // transition.
            IsBusy = false;
        }

        private void GoToActivate()
        {
            // The wizard is finished before the key dialog opens, which uses the same
            // "GoPremiumExpired" source as Upgrade.
            stepTransition.Finish();
            ActivateKeyDialogParameters activateKeyDialogParameters = new ActivateKeyDialogParameters("GoPremiumExpired");
            dialogsService.ShowActivateWithKeyDialog(activateKeyDialogParameters);
        }

        private void InitCommands()
        {
            activateCommand = new DelegateCommand(GoToActivate);
            // ObservesProperty re-queries CanExecute whenever IsBusy changes, so the button
            // re-enables once Upgrade clears the flag.
            upgradeNowCommand = new DelegateCommand(Upgrade, () =>!IsBusy).ObservesProperty(() => IsBusy);
        }
    }
}
