/*
 * Drives a sign-in step that takes an email address, asks the service which sign-in methods exist
 * for it, and then sends the user to a social login, asks for a password, or marks the address as
 * unknown. Continue runs the identity lookup. TryPrepareSocialLogin and HandleCustomAccount then
 * set HasOnlySocialAccount and HasCustomAccount, and these flags, together with
 * IdentificationFailed, IsBusy and IsPasswordEmpty, decide whether Continue can run. A custom
 * account needs two Continue runs: the first only sets HasCustomAccount, and the second sends the
 * password. The other commands hand control to named states through stepTransition, passing the
 * email in a context object where one is needed.
 */
using OfficeSuite.BrivoVia.Contracts;
using OfficeSuite.BrivoVia.Data;
using OfficeSuite.BrivoVia.Exceptions;
using ServerCodeErrorException = MiraLor.BrivoVia.Errors.ServerCodeErrorException;
using Prism.Commands;
using MiraLor.Controls.Dialogs.Login;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Localization.Resources;
using MiraLor.AppMode.Purchases;
using MiraLor.SingleSign;
using MiraLor.AppMode;
using MiraLor.Controls.Dialogs.EmailConsent;
using MiraLor.Controls.Dialogs.TransitionArguments;
using MiraLor.BrivoVia;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using IBrivoViaService = QuareFen.BrivoVia.IBrivoViaService;

namespace MiraLor.Controls.Dialogs
{
    public class SelectLoginViewModel : SignableViewModelBase
    {
        #region members

        /// <summary>
        /// Passed unchanged to HandleLogin with each email sign-in.
        /// </summary>
        private readonly string clickedBy;

        private DelegateCommand _facebookLoginCommand;
        private DelegateCommand _googleLoginCommand;
        private DelegateCommand _appleLoginCommand;
        private DelegateCommand _createAccountCommand;
        private DelegateCommand _showPrivacyPolicyCommand;
        private DelegateCommand _forgottenPasswordCommand;
        private DelegateCommand _skipCommand;
        /// <summary>
        /// Takes the password source as its parameter, so the password is read only when Continue
        /// runs and is never stored in this class.
        /// </summary>
        private DelegateCommand<IPasswordFeed> _continueCommand;

        private string headerText;
        private string descriptionText;
        private string _email;
        private string _socialLoginMessage;
        private bool _isIdentificationFailed;
        private bool _hasOnlySocialAccount;
        private bool _hasCustomAccount;
        /// <summary>
        /// Starts true in the constructor, so a custom account cannot continue until the view
        /// reports a password.
        /// </summary>
        private bool _isPasswordEmpty;
        #endregion

        public SelectLoginViewModel(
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
                : base(stepTransition, defaultNavigateBackStep, brivoVia, loginDataHandler, logger, purchaseVerifier,
                      ga4Analytics, singleSignStoreFactory, emailConsentDialogProvider, applicationMode)
        {
            // Must run before anything sets IsPasswordEmpty, whose setter calls
            // _continueCommand.RaiseCanExecuteChanged.
            InitCommands();

            _isPasswordEmpty = true;
            this.clickedBy = clickedBy;
        }      

        #region Properties

        public override string Id => "SelectLogin";

        public string HeaderText
        {
            get => headerText;
            set => SetProperty(ref headerText, value);
        }

        public string DescriptionText
        {
            get => descriptionText;
            set => SetProperty(ref descriptionText, value);
        }

        public virtual string Email
        {
            get => _email;
            // LoginIdChanged runs on every assignment, even when SetProperty finds the value
            // unchanged and raises nothing. It does not reset HasCustomAccount, so a password
            // prompt stays after the address is edited.
            set
            {
                SetProperty(ref _email, value);
                LoginIdChanged();
            }
        }

        public string SocialLoginMessage
        {
            get => _socialLoginMessage;
            private set => SetProperty(ref _socialLoginMessage, value);
        }

        public ICommand FacebookLoginCommand => _facebookLoginCommand;

        public ICommand GoogleLoginCommand => _googleLoginCommand;

        public ICommand AppleLoginCommand => _appleLoginCommand;

        public ICommand CreateAccountCommand => _createAccountCommand;

        public ICommand ShowPrivacyPolicyCommand => _showPrivacyPolicyCommand;

        public ICommand ForgottenPasswordCommand => _forgottenPasswordCommand;

        public ICommand ContinueCommand => _continueCommand;

        public bool IsPasswordEmpty
        {
            get => _isPasswordEmpty;
            // Raises no PropertyChanged; it only asks Continue to re-evaluate, because Continue
            // does not observe this property.
            set
            {
                _isPasswordEmpty = value;
                _continueCommand.RaiseCanExecuteChanged();
            }
        }

        public virtual bool IdentificationFailed
        {
            get => _isIdentificationFailed;
            protected set => SetProperty(ref _isIdentificationFailed, value);
        }

        public bool HasOnlySocialAccount
        {
            get => _hasOnlySocialAccount;
            private set => SetProperty(ref _hasOnlySocialAccount, value);
        }

        public bool HasCustomAccount
        {
            get => _hasCustomAccount;
            protected set => SetProperty(ref _hasCustomAccount, value);
        }

        #endregion

        #region method TryPasswordLogin

        /// <summary>
        /// On the first call HasCustomAccount is false, so no login happens and the flag is only
        /// set to true. On the next call the password is sent. If Login or HandleLogin throws, the
        /// last line is skipped and the exception reaches Continue's handlers.
        /// </summary>
        protected virtual async Task HandleCustomAccount(string password)
        {
            if (HasCustomAccount)
            {
                var loginData = await brivoViaService.Api.Login(Email, password, default).ConfigureAwait(true);
                await HandleLogin(loginData, LoginKind.email, default, clickedBy).ConfigureAwait(true);
            }

            HasCustomAccount = true;
        }

        protected virtual void HandlePasswordDoesNotMatch()
        {
            ErrorMessage = SharedStrings.MSCEpasswordDoesNotMatch;
        }

        /// <summary>
        /// Being async void, this method cannot be awaited by the command, so every failure is
        /// caught here and IsBusy is always reset in finally. The more specific catch clauses must
        /// stay above the catch for Exception.
        /// </summary>
        protected virtual async void Continue(IPasswordFeed passwordFeed)
        {
            try
            {
                IsBusy = true;

                // Runs before the lookup, so any previous session is ended before a new sign-in is
                // tried.
                await EnsureLogout().ConfigureAwait(true);

                // Read on every run, although HandleCustomAccount uses it only once
                // HasCustomAccount is already true.
                var password = passwordFeed.GetPassword();
                try
                {
                    var identityInfo = await brivoViaService.Api
                        .IdentityInfo(Email, default)
                        .ConfigureAwait(true);

                    // Called before hasAnOption is computed, so a social-only identity has already
                    // set HasOnlySocialAccount and disabled Continue by the time of the custom
                    // check.
                    var explicitSocial = TryPrepareSocialLogin(identityInfo);
                    var hasAnOption = identityInfo.Custom || identityInfo.Facebook || identityInfo.Google;
                    ErrorMessage = string.Empty;

                    // Apple is not one of the checked options, so an identity that has only Apple
                    // counts as no option here.
                    if (hasAnOption == false)
                    {
                        IdentificationFailed = true;
                        logger.LogInfo($"No identity found for {Email}. The user will be prompted to create a new account.");
                        return;
                    }

                    // explicitSocial is false whenever Custom is true, so this condition is the
                    // same as identityInfo.Custom alone.
                    if (identityInfo.Custom && explicitSocial == false)
                        await HandleCustomAccount(password);
                }
                catch (ServerCodeErrorException ex) when (ex.Code == ApiErrorCode.identityNotValidatedYet)
                {
                    var emailContext = new EmailContext(Email);
                    stepTransition.GoToState("AccountNotVerified", emailContext);
                }
            }
            catch (ServerCodeErrorException ex) when (ex.Code == ApiErrorCode.passwordDoesNotMatch)
            {
                HandlePasswordDoesNotMatch();
            }
            catch (MiraLor.BrivoVia.Errors.BadResponseException ex)
            {
                logger.LogError($"Sign in failed", ex);
                IdentificationFailed = true;
                HasCustomAccount = false;
                ErrorMessage = string.Empty;
                passwordFeed.Clear();
            }
            catch (OperationCanceledException)
            {
                // do nothing
            }
            catch (ServerUnavailableException ex)
            {
                ErrorMessage = SharedStrings.NoConnectionError;
                logger.LogError("Sign in failed", ex);
            }
            catch (MiraLor.BrivoVia.Errors.BrivoViaException ex)
            {
                ErrorMessage = ex.GetLocalizedErrorMessage();
                logger.LogError("Sign in failed", ex);
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
                logger.LogError("Sign in failed", ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        #endregion

        protected virtual void CreateAccount()
        {
            LoginModeContext context = new LoginModeContext(Email);
            stepTransition.GoToState("CreateAccount", context);
        }

        protected virtual void ShowPrivacyPolicy()
        {
            try
            {
                UriUtils.OpenSafe("https://www.vendor.example/account-privacy-policy");
            }
            catch
            {
                //ignored
            }
        }

        protected virtual void ForgottenPassword()
        {
            LoginModeContext context = new LoginModeContext(Email);
            stepTransition.GoToState("PasswordRecovery", context);
        }

        private void GoogleLogin()
        {
            stepTransition.GoToState("GoogleLogin", null);
        }

        private void FacebookLogin()
        {
            stepTransition.GoToState("FacebookLogin", null);
        }

        private void AppleLogin()
        {
            stepTransition.GoToState("AppleLogin", null);
        }

        private void InitCommands()
        {
            _skipCommand = new DelegateCommand(Skip);
            _facebookLoginCommand = new DelegateCommand(FacebookLogin);
            _googleLoginCommand = new DelegateCommand(GoogleLogin);
            _appleLoginCommand = new DelegateCommand(AppleLogin);
            _createAccountCommand = new DelegateCommand(CreateAccount);
            _showPrivacyPolicyCommand = new DelegateCommand(ShowPrivacyPolicy);
            // Observes only IsBusy, so the Forgotten Password command is disabled while a Continue
            // run is in progress.
            _forgottenPasswordCommand = new DelegateCommand(ForgottenPassword, CanExecuteForgottenPassword)
                .ObservesProperty(() => IsBusy);
            // Observing Email works together with LoginIdChanged, so editing the address clears
            // IdentificationFailed and re-enables the button.
            _continueCommand = new DelegateCommand<IPasswordFeed>(Continue, CanExecuteContinue)
                .ObservesProperty(() => IsBusy)
                .ObservesProperty(() => Email);
        }

        private void Skip()
        {
            stepTransition.Finish();
        }

        private bool CanExecuteForgottenPassword()
        {
            return IsBusy == false;
        }

        /// <summary>
        /// Continue re-queries this only when IsBusy or Email changes, or when the view sets
        /// IsPasswordEmpty. IdentificationFailed and HasOnlySocialAccount change while IsBusy is
        /// true, so resetting IsBusy in finally is what refreshes the button. For example, an
        /// address with no identity sets IdentificationFailed to true, and this returns false until
        /// Email changes.
        /// </summary>
        private bool CanExecuteContinue(IPasswordFeed arg)
        {
            // Example: a custom account has been found (HasCustomAccount true) and the password
            // box is empty (IsPasswordEmpty true). The last clause is false || false, so Continue
            // stays disabled until a password is typed. Before the lookup, HasCustomAccount is
            // false and only a well-formed email is required.
            return IsBusy == false
                   && EmailAddress.IsWellFormed(Email)
                   && IdentificationFailed == false
                   && HasOnlySocialAccount == false
                   && (HasCustomAccount == false || IsPasswordEmpty == false);
        }

        /// <summary>
        /// Clears only the results of the last lookup that tie an identity to the old address, so a
        /// new lookup can run.
        /// </summary>
        private void LoginIdChanged()
        {
            IdentificationFailed = false;
            SocialLoginMessage = string.Empty;
            HasOnlySocialAccount = false;

        }

        /// <summary>
        /// Setting HasCustomAccount to false hides the password stage even if an earlier lookup had
        /// found a custom account.
        /// </summary>
        private void PrepareSocialLogin(string message)
        {
            SocialLoginMessage = message;
            HasOnlySocialAccount = true;
            HasCustomAccount = false;
        }

        /// <summary>
        /// Returns true only when no custom account exists and at least one of Facebook and Google
        /// does. Example: Google true, Facebook true, Custom false reaches the third branch and
        /// shows SignInWithGoogleOrFacebook. Any identity with Custom returns false and goes on to
        /// the password path.
        /// </summary>
        private bool TryPrepareSocialLogin(IdentityInfo identityInfo)
        {
            if (identityInfo.Facebook && !identityInfo.Google && !identityInfo.Custom)
            {
                PrepareSocialLogin(SharedStrings.SignInWithFacebook);
                return true;
            }
            else if (identityInfo.Google && !identityInfo.Facebook && !identityInfo.Custom)
            {
                PrepareSocialLogin(SharedStrings.SignInWithGoogle);
                return true;
            }
            else if (identityInfo.Google && identityInfo.Facebook && !identityInfo.Custom)
            {
                PrepareSocialLogin(SharedStrings.SignInWithGoogleOrFacebook);
                return true;
            }

            return false;
        }
    }
}
