/*
 * Shows the last wizard step after a key activation. Arriving with association arguments, it
 * builds a subtitle from the plan name and a benefits summary from the storage size and feature
 * flags. Its commands either close the wizard, open the account dashboard and then close, or close
 * and open the login dialog. Whether sign-in may be skipped is read once, from a registry flag, in
 * the constructor.
 */
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Localization.Resources;
using MiraLor.Controls.Dialogs.DialogStepTransitions;
using MiraLor.Controls.Dialogs.TransitionArguments;
using MiraLor.DialogServices;
using MiraLor.DialogServices.Parameters;
using MiraLor.Utils;
using OfficeSuite.BrivoVia.Exceptions;
using System;
using System.Windows.Input;
using Prism.Commands;
using MiraLor.Account;

namespace MiraLor.Controls.Dialogs
{
    public class GoPremiumFinishViewModel : WizardStepViewModel
    {
        private readonly IDialogsService dialogsService;
        private readonly ILogger logger;
        private DelegateCommand continueCommand;
        private DelegateCommand goToQuarefenDashboardCommand;
        private DelegateCommand signInCommand;
        private IManageAccount manageAccount;

        public GoPremiumFinishViewModel(IManageAccount manageAccount, IDialogsService dialogsService, IStepTransition stepTransition, ILogger logger, bool isUserLoggedIn, string defaultNavigateBackStep = null) : base(stepTransition, defaultNavigateBackStep)
        {
            this.manageAccount = manageAccount;
            this.dialogsService = dialogsService;
            this.logger = logger;
            IsUserLoggedIn = isUserLoggedIn;

            // SkipLogin is true only when the registry flag is set and the user is not signed in;
            // a signed-in user never gets it.
            new QuarefenRegistries().TryReadSkipActivationLogin(out bool skipLogin);
            SkipLogin = skipLogin && !IsUserLoggedIn;

            InitCommands();
        }

        public override string Id => GoPremiumWizardViewModel.Steps.GoPremiumFinish.ToString();

        public PremiumBenefits PremiumBenefits { get; private set; }

        public string Subtitle { get; private set; }

        public bool IsUserLoggedIn { get; }

        public bool SkipLogin { get; }

        public ICommand ContinueCommand => continueCommand;

        public ICommand GoToQuarefenDashboardCommand => goToQuarefenDashboardCommand;

        public ICommand SignInCommand => signInCommand;

        /// <summary>
        /// Only AssociationWithKeyArguments fill Subtitle and PremiumBenefits; any other or null
        /// arguments leave them as they were, which is null on first arrival.
        /// </summary>
        public override void OnNavigatedTo(string navigateFrom, ITransitionArguments transitionArguments)
        {
            if (transitionArguments is TransitionArguments.AssociationWithKeyArguments)
            {
                TransitionArguments.AssociationWithKeyArguments associationArguments = (TransitionArguments.AssociationWithKeyArguments)transitionArguments;
                // Removes every case-sensitive "Subscription" and the spaces left around it, so
                // "Premium Subscription" becomes "Premium".
                var planName = associationArguments.PricingPlanName.Replace("Subscription", string.Empty).Trim();
                // A signed-out user gets the mandatory sign-in subtitle, which does not use the
                // plan name.
                Subtitle = !IsUserLoggedIn ? SharedStrings.MandatorySignInActivateFinishViewSubTitle : string.Format(SharedStrings.ActivateFinishViewSubTitle, planName);

                var includeOfflineAccess = false;
                // && binds tighter than ||, so either flag being exactly "yes" is enough. OSP-A
                // "no" with OSP-I "yes" gives true, while "Yes" or a missing key counts as no.
                if (associationArguments.Features.TryGetValue("OSP-A", out var officeScanAndroid) && officeScanAndroid == "yes"
                    || associationArguments.Features.TryGetValue("OSP-I", out var officeScanIos) && officeScanIos == "yes")
                {
                    includeOfflineAccess = true;
                }

                PremiumBenefits = new PremiumBenefits(associationArguments.StorageSize, isTrialAvailable: false, isSubscriptionSupportingMobileDevices: includeOfflineAccess);
            }
        }

        private void InitCommands()
        {
            goToQuarefenDashboardCommand = new DelegateCommand(GoToQuarefenDashboard);
            continueCommand = new DelegateCommand(Continue);
            signInCommand = new DelegateCommand(SignIn);
        }

        private void Continue()
        {
            stepTransition.Finish();
        }

        /// <summary>
        /// The wizard is closed at the end whether the dashboard opened or one of the catch blocks
        /// reported an error.
        /// </summary>
        private async void GoToQuarefenDashboard()
        {
            try
            {
                await manageAccount.Manage();
            }
            catch (ServerUnavailableException sue)
            {
                logger.LogError($"Manage account failed: {sue}");
                // Lost connectivity gets a specific no-connection message; any other failure gets
                // the generic error.
                dialogsService.ShowErrorMessage(SharedStrings.NoConnectionError, SharedStrings.ErrorTitle);
            }
            catch (Exception ex)
            {
                logger.LogError($"Manage account failed: {ex}");
                dialogsService.ShowGenericError();
            }

            stepTransition.Finish();
        }

        private void SignIn()
        {
            stepTransition.Finish();
            // The login trigger is fixed here, unlike the caller-given trigger the key-entry step
            // passes on.
            var parameters = new LoginDialogParameters("ActivateWithKeyDialog");
            dialogsService.ShowLoginDialog(parameters);
        }
    }
}
