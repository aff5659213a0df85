/*
 * Backs the one-off fallback wizard step, which offers a single fallback plan and sends the user
 * to the cart for it. OnNavigatedTo stores the fallback data from its arguments and tracks the
 * step as shown, and Upgrade depends on that data having been set. Upgrade finishes the wizard,
 * tracks the click, builds cart parameters from the fallback plan and awaits the cart upgrade.
 * While it runs, IsBusy keeps the command disabled.
 */
using MiraLor.Controls.Dialogs.OneStep.TrialFallback;
using MiraLor.WebServices;
using Prism.Commands;
using System;
using System.Windows.Input;
using MiraLor.Controls.Dialogs.DialogStepTransitions;
using MiraLor.TagManager.Providers.ABTests;
using MiraLor.Controls.Dialogs.TransitionArguments;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;

namespace MiraLor.Controls.Dialogs.OneStep.OneOffFallback
{
    public class OneOffFalbackViewModel : WizardStepViewModel
    {
        private readonly IGA4Analytics ga4Analytics;
        private readonly CartUpgrade cartUpgrade;
        private readonly string abTestGroup;
        private DateTime timeOfCreationUtc;

        public OneOffFalbackViewModel(
            IStepTransition stepTransition,
            string defaultNavigateBackStep,
            IGA4Analytics ga4Analytics,
            IABTestGroup configProvider,
            CartUpgrade cartUpgrade)
            : base(stepTransition, defaultNavigateBackStep)
        {
            this.ga4Analytics = ga4Analytics;
            this.cartUpgrade = cartUpgrade;
            // The A/B test group is read once here and reused for every cart request from this
            // instance.
            this.abTestGroup = configProvider.ABTestGroup;
            timeOfCreationUtc = DateTime.UtcNow;

            // ObservesProperty re-evaluates CanExecute whenever IsBusy changes, so clicks during a
            // running upgrade are refused.
            UpgradeCommand = new DelegateCommand(Upgrade, () => !IsBusy)
                .ObservesProperty(() => IsBusy);
        }

        public override string Id => "OneOffFallback";

        public override void OnNavigatedTo(string navigateFrom, ITransitionArguments transitionArguments)
        {
            if (transitionArguments is OneOffFallbackArguments args)
            {
                this.FallbackData = args.FallbackData;
                ga4Analytics.TrackPremiumShownStep4(FallbackData.UserFlowData, FallbackData.ScreenName, false);
            }
        }

        public OneOffFallbackData FallbackData { get; private set; }
        public ICommand UpgradeCommand { get; private set; }

        /// <summary>
        /// Runs as async void from the command. Exceptions from building or sending the cart
        /// request are caught inside, and finally clears IsBusy on every path through the try.
        /// </summary>
        private async void Upgrade()
        {
            IsBusy = true;

            // The wizard is finished first, before the click is tracked and the cart request is
            // made.
            stepTransition.Finish();
            ga4Analytics.TrackPremiumClicked(FallbackData.UserFlowData, FallbackData.ScreenName, false, timeOfCreationUtc.SinceUtcNow());

            try
            {
                var product = FallbackData.FallbackPlan.AdditionalInfo.PurchaseProduct;
                var cartPlan = new CartRedirectParams(
                    product,
                    FallbackData.FallbackPlan.BillingPeriod,
                    FallbackData.FallbackPlan.TrialPeriod,
                    FallbackData.Currency.Code,
                    FallbackData.FallbackPlan.Price.Sell,
                    FallbackData.FallbackPlan.AdditionalInfo.StorageInBytes,
                    FallbackData.FallbackPlan.AdditionalInfo.DevicesMobile > 0);

                // Apart from the A/B group, only the fallback in-app identifier and the
                // plan-derived cart details vary here. The other arguments are fixed.
                var cartParams = new CartParams(abTestGroup, string.Empty, false, FallbackData.FallbackInApp, "fb", cartPlan);

                await cartUpgrade.Upgrade(cartParams, FallbackData.UserFlowData);
            }
            catch { }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
