/*
 * Store purchase path for the plan-table step. Continue marks the step busy, reports the click and
 * runs the store upgrade for the selected plan's in-app. Only a successful purchase moves the
 * wizard on, to a trial-started state or a purchase-succeeded state depending on whether a trial
 * applied. Any other store status leaves the user on this step once the busy flag is cleared.
 */
using System;
using System.Threading.Tasks;
using QuareFen.Core.Contracts.Interfaces;
using MiraLor.Controls.Dialogs;
using MiraLor.Controls.Dialogs.DialogStepTransitions;
using MiraLor.Controls.Dialogs.GoPremium.Features;
using MiraLor.Controls.Dialogs.Login;
using MiraLor.Controls.Dialogs.Login.AssociateSubscription;
using MiraLor.Controls.Dialogs.TransitionArguments;
using MiraLor.Controls.Dialogs.Trial.TrialAvailability;
using MiraLor.BrivoVia;
using MiraLor.Utils.Analytics;
using MiraLor.WindowsStore.GoPremiumUWP.GoPremiumUWPPrompt;
using PDFEditorApp.Dialogs.MultiplePlans;
using PDFEditorApp.Dialogs.MultiplePlans.Features;

namespace PDFEditorApp.WindowsStore.GoPremium
{
    public abstract class UwpOneStepFeaturesViewModelBase : OneStepFeaturesViewModelBase
    {
        protected readonly UwpUpgrader upgrader;
        protected readonly string dialogTypeFormat;

        protected UwpOneStepFeaturesViewModelBase(
            IStepTransition stepTransition,
            IGeneralPremiumFeatures generalPremiumFeatures,
            IPdfExtraPlanInfo ultimate,
            IPdfExtraPlanInfo premium,
            ITrialAvailability trialAvailability,
            IGA4Analytics ga4Analytics,
            ILogger logger,
            string clickedBy,
            GA4UserFlowData userFlowData,
            UwpUpgrader upgrader,
            string dialogTypeFormat)
            : base(stepTransition, generalPremiumFeatures, ultimate, premium, trialAvailability, ga4Analytics, logger, clickedBy, userFlowData)
        {
            this.upgrader = upgrader;
            this.dialogTypeFormat = dialogTypeFormat;
        }

        protected override async Task Continue()
        {
            IsBusy = true;
            // Assumes the selected plan is a UwpPdfExtraPlanInfo; any other implementation makes
            // the cast throw InvalidCastException.
            var plan = (UwpPdfExtraPlanInfo)SelectedPlan;
            // The global flag and the plan flag are combined once, so analytics and the branch
            // below use the same value.
            var isTrialAvailable = this.isTrialAvailable && plan.IsTrialAvailable;
            ga4Analytics.TrackPremiumClicked(userFlowData, isTrialAvailable);

            UwpUpgradeResult result = await upgrader.Upgrade(
                plan.InApp,
                clickedBy);

            if (result.StorePurchaseStatus == Windows.Services.Store.StorePurchaseStatus.Succeeded)
            {
                if (isTrialAvailable)
                {
                    // Uses the store-specific trial duration and period of the chosen plan.
                    var args = new TrialStartedArguments(plan.TrialDurationMicrosoftStore, plan.TrialPeriodMicrosoftStore);
                    stepTransition.GoToState("TrialStarted", args);
                }
                else
                {
                    var user = BrivoVia.Instance.User;
                    // A user who is not logged in gets an empty email in the result arguments.
                    var email = user.IsLogged ? user.CurrentAlias : string.Empty;
                    var args = new AssociationResultArguments(result.PaymentData.SavePaymentResult, email);
                    stepTransition.GoToState("UwpPurchaseSucceeded", args);
                }
            }

            // Cleared after the upgrade call returns, whichever status it reported.
            IsBusy = false;
        }
    }
}
