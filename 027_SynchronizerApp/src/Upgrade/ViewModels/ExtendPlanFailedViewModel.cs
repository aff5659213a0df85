/*
 * Wizard step shown after a Microsoft Store plan extension fails. OnNavigatedTo copies the ids,
 * day count and remaining money from ExtendPremiumFailedTransitionArgs into fields that Retry uses
 * later. Retry gets an Azure AD token, fetches the customer purchase store id with it, and sends
 * the cancel and extend subscriptions to ExtendMicrosoftSubscription. On success it moves to
 * "UwpPurchaseSucceeded". IsBusy is set for the whole attempt, which disables the retry command.
 * Contact support opens the help center and leaves the step open.
 */
using System;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.BrivoVia;
using MiraLor.Controls.Dialogs;
using MiraLor.Controls.Dialogs.DialogStepTransitions;
using MiraLor.Controls.Dialogs.TransitionArguments;
using MiraLor.Help;
using MiraLor.WindowsStore;
using OfficeSuite.BrivoVia.Data;
using Prism.Commands;
using SynchronizerApp.Upgrade.TransitionArgs;

namespace SynchronizerApp.Upgrade.ViewModels
{
    public class ExtendPlanFailedViewModel : WizardStepViewModel
    {
        private readonly IBrivoViaService brivoViaService;
        private readonly MicrosoftStore store;
        private readonly HelpCenter helpCenter;
        private readonly ILogger logger;
        /// <summary>
        /// Kept as a DelegateCommand rather than ICommand so ObservesProperty can be chained onto
        /// it. RetryCommand exposes it to the view.
        /// </summary>
        private readonly DelegateCommand retryCommand;

        private string subscriptionToCancelStoreId;
        private string subscriptionToCancelInApp;
        private string subscriptionToExtendStoreId;
        private string subscriptionToExtendInApp;
        private int daysToExtend;

        public override string Id { get; } = "ExtendPremium.ExtendPlanFailed";

        public ExtendPlanFailedViewModel(IStepTransition stepTransition, string defaultNavigateBackStep,
            IBrivoViaService brivoViaService, MicrosoftStore store, HelpCenter helpCenter, ILogger logger)
            : base(stepTransition, defaultNavigateBackStep)
        {
            // ObservesProperty raises CanExecuteChanged whenever IsBusy changes, so the bound
            // button greys out during a retry.
            retryCommand = new DelegateCommand(Retry, () => !IsBusy)
                .ObservesProperty(() => IsBusy);
            ContactSupportCommand = new DelegateCommand(ContactSupport);
            this.brivoViaService = brivoViaService;
            this.store = store;
            this.helpCenter = helpCenter;
            this.logger = logger;
        }

        public ICommand RetryCommand => retryCommand;
        
        public ICommand ContactSupportCommand { get; }
        
        public string RemainingMoney { get; private set; }

        public override void OnNavigatedTo(string navigateFrom, ITransitionArguments transitionArguments)
        {
            // Arguments of another type leave the previous values in place, and Retry would reuse
            // them.
            if (transitionArguments is ExtendPremiumFailedTransitionArgs args)
            {
                subscriptionToCancelStoreId = args.SubscriptionToCancelStoreId;
                subscriptionToCancelInApp = args.SubscriptionToCancelInApp;
                subscriptionToExtendStoreId = args.SubscriptionToExtendStoreId;
                subscriptionToExtendInApp = args.SubscriptionToExtendInApp;
                daysToExtend = args.DaysToExtend;
                RemainingMoney = args.RemainingMoney;
            }
        }

        /// <summary>
        /// Two chained awaits: the store call needs an access token issued for the purchase
        /// resource URI below.
        /// </summary>
        public async Task<string> GetCustomerPurchaseStoreId()
        {
            var tokenPayload = new AzureTokenPayload()
            {
                Resource = "https://onestore.microsoft.com/b2b/keys/create/purchase"
            };

            // CancellationToken.None means this request cannot be cancelled from this step.
            string accessToken = await brivoViaService.Api.GetAzureAdAccessToken(tokenPayload, CancellationToken.None);
            return await store.GetCustomerPurchaseStoreId(accessToken);
        }

        private async void Retry()
        {
            IsBusy = true;

            try
            {
                string currentPurchaseStoreId = await GetCustomerPurchaseStoreId();

                // Both subscription descriptions carry the same purchase store id, fetched freshly
                // on each retry.
                var subscriptionToCancel = new MicrosoftStoreSubscriptionInfo(this.subscriptionToCancelStoreId, this.subscriptionToCancelInApp, currentPurchaseStoreId);
                var subscriptionToExtend = new MicrosoftStoreSubscriptionInfo(this.subscriptionToExtendStoreId, this.subscriptionToExtendInApp, currentPurchaseStoreId);
                var result = await brivoViaService.Api.ExtendMicrosoftSubscription(
                    brivoViaService.User.Account, brivoViaService.User.Token,
                    subscriptionToCancel, subscriptionToExtend, daysToExtend, CancellationToken.None);

                // When Success is false, nothing is shown or logged. The step stays open and only
                // IsBusy resets.
                if (result.Success)
                {
                    stepTransition.GoToState(
                        "UwpPurchaseSucceeded",
                        new ProfileContext(brivoViaService.User.CurrentAlias));
                }
            }
            catch (Exception e)
            {
                // Any failure, from token, store or extension call, is logged at info level and
                // swallowed.
                logger.LogInfo($"Failed to extend premium from '{this.subscriptionToCancelInApp}' to '{this.subscriptionToExtendInApp}'.", e);
            }

            // Reached after both success and a caught exception, so the retry button is always
            // re-enabled.
            IsBusy = false;
        }

        /// <summary>
        /// Unlike the other-store step, this does not finish the wizard, so the user can still
        /// retry afterwards.
        /// </summary>
        private async void ContactSupport()
        {
            try
            {
                await helpCenter.Open();
            }
            catch (Exception e)
            {
                logger.LogError($"Failed to open Contact Support: {e}");
            }
        }
    }
}
