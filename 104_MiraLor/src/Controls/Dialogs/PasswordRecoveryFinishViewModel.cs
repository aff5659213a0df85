/*
 * Drives the step shown after a reset email was sent. From here the user can sign in with the
 * email and a new password, or request another reset. Email comes from an EmailContext transition
 * argument, and the view feeds IsPasswordEmpty. Both commands re-evaluate when Email or IsBusy
 * change. Sign-in goes through the base class Login. An unvalidated identity moves to
 * AccountNotVerified, and other failures set ErrorMessage and are logged.
 */
namespace MiraLor.Controls.Dialogs
{
    using System;
    using System.Threading;
    using System.Windows.Input;
    using QuareFen.Localization.Resources;
    using MiraLor.Controls.Dialogs.Login;
    using QuareFen.Core.Contracts.Interfaces;
    using QuareFen.BrivoVia;
    using MiraLor.SingleSign;
    using MiraLor.AppMode.Purchases;
    using MiraLor.AppMode;
    using MiraLor.Controls.Dialogs.DialogStepTransitions;
    using MiraLor.Controls.Dialogs.EmailConsent;
    using MiraLor.BrivoVia;
    using MiraLor.Utils.Analytics;
    using Prism.Commands;
    using OfficeSuite.BrivoVia.Data;
    using OfficeSuite.BrivoVia.Exceptions;
    using ServerCodeErrorException = MiraLor.BrivoVia.Errors.ServerCodeErrorException;

    public class PasswordRecoveryFinishViewModel : SignableViewModelBase
    {
        private readonly string clickedBy;
        /// <summary>
        /// Takes an IPasswordFeed, so the password is read from the view only when the command runs
        /// and is never stored in a property here.
        /// </summary>
        private DelegateCommand<IPasswordFeed> signInCommand;
        private DelegateCommand resetPasswordCommand;

        private string email;
        private bool isPasswordEmpty;

        public PasswordRecoveryFinishViewModel(
            IStepTransition stepTransition,
            string defaultNavigateBackStep,
            IBrivoViaService brivoVia,
            ILoginDataHandler loginDataHandler,
            ILogger logger,
            IPurchaseVerifier purchaseVerifier,
            IGA4Analytics ga4Analytics,
            string clickedBy,
            Func<ISingleSignStore> singleSignStoreFactory,
            IEmailConsentDialogProvider emailConsentDialogProvider,
            IApplicationMode applicationMode)
            : base(stepTransition, defaultNavigateBackStep, brivoVia, loginDataHandler, logger, purchaseVerifier, ga4Analytics, singleSignStoreFactory, emailConsentDialogProvider, applicationMode)
        {
            this.signInCommand = new DelegateCommand<IPasswordFeed>(this.SignIn, this.CanExecuteSignIn);
            this.signInCommand.ObservesProperty(() => this.Email).ObservesProperty(() => this.IsBusy);
            this.resetPasswordCommand = new DelegateCommand(this.ResetPassword, this.CanExecuteResetPassword);
            this.resetPasswordCommand.ObservesProperty(() => this.Email).ObservesProperty(() => this.IsBusy);

            // Starts true so sign-in stays disabled until the view reports a typed password.
            this.isPasswordEmpty = true;
            this.clickedBy = clickedBy;
        }
        
        public override string Id => "PasswordRecoveryFinish";

        public ICommand SignInCommand => this.signInCommand;

        public ICommand ResetPasswordCommand => this.resetPasswordCommand;

        public string Email
        {
            get => this.email;
            set => this.SetProperty(ref this.email, value);
        }

        public bool IsPasswordEmpty
        {
            get
            {
                return this.isPasswordEmpty;
            }

            set
            {
                this.isPasswordEmpty = value;
                // IsPasswordEmpty is not among the observed properties, so the sign-in command is
                // refreshed by hand here.
                this.signInCommand.RaiseCanExecuteChanged();
            }
        }

        public override void OnNavigatedTo(string navigateFrom, ITransitionArguments transitionArguments)
        {
            // Other argument types leave Email as it was.
            if (transitionArguments is TransitionArguments.EmailContext emailContext)
            {
                this.Email = emailContext.Email;
            }

            // Reset on every arrival so a fresh visit requires the password to be typed again.
            this.IsPasswordEmpty = true;
        }

        /// <summary>
        /// An async void command handler, so every exception must be caught here. IsBusy disables
        /// both commands while the awaits run.
        /// </summary>
        private async void SignIn(IPasswordFeed passwordFeed)
        {
            this.IsBusy = true;
            try
            {
                // Any current session is ended before logging in with the email.
                await this.EnsureLogout();

                try
                {
                    var password = passwordFeed.GetPassword();

                    await this.Login(this.Email, password, LoginKind.email, this.clickedBy, CancellationToken.None);
                }
                catch (ServerCodeErrorException exception) when (exception.Code == ApiErrorCode.identityNotValidatedYet)
                {
                    var data = new TransitionArguments.EmailContext(this.Email);
                    this.stepTransition.GoToState("AccountNotVerified", data);
                }
            }
            catch (OperationCanceledException)
            {
                // Do nothing 
            }
            catch (MiraLor.BrivoVia.Errors.BrivoViaException exception)
            {
                // Library errors show their localized message; anything else shows the raw
                // exception message.
                this.ErrorMessage = exception.GetLocalizedErrorMessage();
                this.logger.LogError("Sign In failed!", exception);
            }
            catch (Exception exception)
            {
                this.ErrorMessage = exception.Message;
                this.logger.LogError("Sign In failed!", exception);
            }
            finally
            {
                this.IsBusy = false;
            }
        }

        /// <summary>
        /// The argument is ignored. For example, with a well-formed email, a typed password and no
        /// request running it returns true; any one missing disables sign-in.
        /// </summary>
        private bool CanExecuteSignIn(IPasswordFeed arg)
        {
            return
                !this.IsBusy &&
                !this.IsPasswordEmpty &&
                EmailAddress.IsWellFormed(this.Email);
        }

        /// <summary>
        /// Sends another reset email, then requests this same step with the email as its argument.
        /// </summary>
        private async void ResetPassword()
        {
            try
            {
                // Set inside the try so the finally always clears it, even if the call throws.
                this.IsBusy = true;
                await this.brivoViaService.Api.ResetPassword(this.Email, CancellationToken.None);

                TransitionArguments.EmailContext emailContext = new TransitionArguments.EmailContext(this.Email);
                this.stepTransition.GoToState("PasswordRecoveryFinish", emailContext);
            }
            catch (ServerCodeErrorException exception)
            {
                this.ErrorMessage = exception.GetLocalizedErrorMessage();
                this.logger.LogError("Reset password failed!", exception);
            }
            catch (Exception exception)
            {
                this.ErrorMessage = exception.Message;
                this.logger.LogError("Reset password failed!", exception);
            }
            finally
            {
                this.IsBusy = false;
            }
        }

        /// <summary>
        /// Unlike sign-in, this does not need a password.
        /// </summary>
        private bool CanExecuteResetPassword()
        {
            return
                !this.IsBusy &&
                EmailAddress.IsWellFormed(this.Email);
        }
    }
}
