/*
 * Handles the step where the user asks for a password reset email. Email can come from a
 * LoginModeContext argument. ResetPassword calls the service API and moves to
 * PasswordRecoveryFinish, passing the email as an EmailContext. CreateAccount switches to the
 * account creation step. Failures are shown through the Error property and are not logged here.
 */
using System;
using System.Threading;
using System.Windows.Input;
using MiraLor.Controls.Dialogs.DialogStepTransitions;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Localization.Resources;
using Prism.Commands;
using MiraLor.SingleSign;
using QuareFen.BrivoVia;
using MiraLor.Controls.Dialogs.Login;
using MiraLor.AppMode.Purchases;
using MiraLor.Controls.Dialogs.EmailConsent;
using MiraLor.BrivoVia;
using MiraLor.Utils.Analytics;
using OfficeSuite.BrivoVia.Exceptions;
using ServerCodeErrorException = MiraLor.BrivoVia.Errors.ServerCodeErrorException;

namespace MiraLor.Controls.Dialogs
{
    public class PasswordRecoveryViewModel : SignableViewModelBase
    {
        private DelegateCommand _resetPasswordCommand;
        private DelegateCommand _createAccountCommand;

        private string _error;
        private string _email;

        public PasswordRecoveryViewModel(
            IStepTransition stepTransition,
            string defaultNavigateBackStep,
            IBrivoViaService brivoVia,
            ILoginDataHandler loginDataHandler,
            ILogger logger,
            IPurchaseVerifier purchaseVerifier,
            IGA4Analytics ga4Analytics,
            Func<ISingleSignStore> singleSignStoreFactory,
            IEmailConsentDialogProvider emailConsentDialogProvider,
            AppMode.IApplicationMode applicationMode)
            : base(stepTransition, defaultNavigateBackStep, brivoVia, loginDataHandler, logger, purchaseVerifier, ga4Analytics, singleSignStoreFactory, emailConsentDialogProvider, applicationMode)
        {
            this.InitCommands();
        }

        public override string Id => "PasswordRecovery";

        public string Error
        {
            get => _error;
            set => SetProperty(ref _error, value);
        }

        /// <summary>
        /// The setter refreshes the reset command itself, because the command observes only IsBusy.
        /// </summary>
        public string Email
        {
            get { return _email; }
            set
            {
                this.SetProperty(ref _email, value);
                this._resetPasswordCommand.RaiseCanExecuteChanged();
            }
        }

        public ICommand ResetPasswordCommand => _resetPasswordCommand;

        public ICommand CreateAccountCommand => _createAccountCommand;

        /// <summary>
        /// Other argument types leave Email unchanged.
        /// </summary>
        public override void OnNavigatedTo(string navigateFrom, ITransitionArguments transitionArguments)
        {
            if (transitionArguments is TransitionArguments.LoginModeContext loginModeContext)
            {
                this.Email = loginModeContext.Email;
            }
        }

        private async void ResetPassword()
        {
            try
            {
                // Clears the message from an earlier attempt before retrying.
                this.Error = null;
                this.IsBusy = true;
                await this.brivoViaService.Api.ResetPassword(this.Email, CancellationToken.None);

                TransitionArguments.EmailContext emailContext = new TransitionArguments.EmailContext(this.Email);
                // The finish step reads this EmailContext in its OnNavigatedTo to prefill its
                // email.
                this.stepTransition.GoToState("PasswordRecoveryFinish", emailContext);
            }
            catch (ServerCodeErrorException exception)
            {
                // A server code error shows its localized message.
                this.Error = exception.GetLocalizedErrorMessage();
            }
            catch (Exception)
            {
                // Any other failure shows the fixed shared GoPremiumNoInternetMessage text,
                // whatever the cause.
                this.Error = SharedStrings.GoPremiumNoInternetMessage;
            }
            finally
            {
                this.IsBusy = false;
            }
        }

        private void CreateAccount()
        {
            // No argument is passed, so the account step does not receive the typed email.
            this.stepTransition.GoToState("CreateAccount", null);
        }

        private void InitCommands()
        {
            this._resetPasswordCommand = new DelegateCommand(this.ResetPassword, this.CanExecuteResetPassword);
            this._resetPasswordCommand.ObservesProperty(() => this.IsBusy);
            this._createAccountCommand = new DelegateCommand(this.CreateAccount);
        }

        /// <summary>
        /// Disabled while a request runs or while the email is not well formed.
        /// </summary>
        private bool CanExecuteResetPassword()
        {
            return !this.IsBusy && EmailAddress.IsWellFormed(this.Email);
        }
    }
}
