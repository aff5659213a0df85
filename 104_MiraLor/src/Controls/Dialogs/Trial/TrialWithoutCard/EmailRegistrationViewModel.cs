/*
 * View model for the email registration step of a trial that needs no card. OnDialogOpened takes
 * the trial length, flow data and trigger from TrialDurationParameters. Register first asks the
 * server to validate the address and may ask the user to double-check it or accept a suggestion.
 * RegisterCore then registers or signs in without a password, stores the login and starts the
 * trial; on success it closes this dialog and opens the trial-started dialog. SignIn instead opens
 * the login dialog and, if the user ends up logged in, runs the same trial start, reporting
 * failures in message boxes.
 */
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Framework.Wpf.DialogService;
using MiraLor.Controls.Dialogs.Login;
using MiraLor.Controls.Dialogs.Trial.TrialConfigProvider;
using MiraLor.DialogServices;
using MiraLor.DialogServices.Parameters;
using MiraLor.Exceptions.Extensions;
using MiraLor.BrivoVia;
using QuareFen.BrivoVia;
using MiraLor.BrivoVia.AppInfo;
using MiraLor.SingleSign;
using MiraLor.Utils.Analytics;
using OfficeSuite.Localization;
using OfficeSuite.BrivoVia.Contracts;
using OfficeSuite.BrivoVia.Data;
using OfficeSuite.BrivoVia.Exceptions;
using ServerCodeErrorException = MiraLor.BrivoVia.Errors.ServerCodeErrorException;
using Prism.Commands;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace MiraLor.Controls.Dialogs.Trial.TrialWithoutCard
{
    public class EmailRegistrationViewModel : DialogAware
    {
        /// <summary>
        /// These values are compared with ValidateEmailData.Type in ProcessEmailValidation; the
        /// switch matches them exactly, so any other status falls through with no action.
        /// </summary>
        private const string DoubleCheckErrorStatus = "doubleCheckWithUser";
        private const string ValidStatus = "valid";
        private const string InvalidStatus = "invalid";
        private const string SuggestionStatus = "suggestion";

        private const string ClickedBy = "Email Registration";
        private const LoginKind LoginType = LoginKind.BrivoVia;
        private const string ScreenName = "Registration";

        private readonly IDialogsService dialogsService;
        private readonly IBrivoViaService brivoViaService;
        private readonly IAppInfo appInfo;
        private readonly ILoginDataHandler loginDataHandler;
        private readonly Func<ISingleSignStore> singleSignStoreFactory;
        private readonly IGA4Analytics ga4Analytics;
        private readonly ITrialWithoutCardConfigProvider trialWithoutCardConfigProvider;
        private readonly ILogger logger;
        private readonly TrialSubscriptionProcessor trialSubscriptionProcessor;
        private readonly EmailValidator emailValidator;

        private string errorText;
        private bool isBusy;
        private string email;
        private int trialPeriod;
        private bool signInStarted;
        private GA4UserFlowData userFlowData;
        private string userTrigger;
        /// <summary>
        /// Set when the server asks for a double-check or offers a suggestion; while it is true,
        /// the next Register asks the user to confirm and skips server validation. It is cleared
        /// whenever Email is set.
        /// </summary>
        private bool doubleCheck;
        private string suggestionEmail;
        private DelegateCommand applySuggestionCommand;

        public EmailRegistrationViewModel(
            IDialogsService dialogsService,
            IBrivoViaService brivoViaService,
            IAppInfo appInfo,
            ILoginDataHandler loginDataHandler,
            Func<ISingleSignStore> singleSignStoreFactory,
            IGA4Analytics ga4Analytics,
            ITrialWithoutCardConfigProvider trialWithoutCardConfigProvider,
            ILogger logger,
            TrialSubscriptionProcessor trialSubscriptionProcessor,
            EmailValidator emailValidator)
        {
            this.dialogsService = dialogsService;
            this.brivoViaService = brivoViaService;
            this.appInfo = appInfo;
            this.loginDataHandler = loginDataHandler;
            this.singleSignStoreFactory = singleSignStoreFactory;
            this.ga4Analytics = ga4Analytics;
            this.trialWithoutCardConfigProvider = trialWithoutCardConfigProvider;
            this.logger = logger;
            this.trialSubscriptionProcessor = trialSubscriptionProcessor;
            this.emailValidator = emailValidator;

            // ObservesProperty re-evaluates CanRegister whenever IsBusy or Email raises a change,
            // so the button enables and disables without manual calls.
            RegisterCommand = new DelegateCommand(Register, CanRegister)
                .ObservesProperty(() => IsBusy)
                .ObservesProperty(() => Email);
            // Sign-in depends only on IsBusy, so it is blocked while a registration or sign-in is
            // running.
            SignInCommand = new DelegateCommand(SignIn, () => !IsBusy)
                .ObservesProperty(() => IsBusy);
        }

        #region Properties

        public string Email
        {
            get => email;
            // Every assignment, even of the same text, clears the error, the suggestion and the
            // double-check state, so editing the address forces fresh server validation on the
            // next Register.
            set
            {
                SetProperty(ref email, value);
                ErrorText = string.Empty;
                SuggestionEmail = string.Empty;

                doubleCheck = false;
            }
        }

        public string ErrorText
        {
            get => errorText;
            private set => SetProperty(ref errorText, value);
        }

        public bool IsBusy
        {
            get => isBusy;
            private set => SetProperty(ref isBusy, value);
        }

        public bool SignInStarted
        {
            get => signInStarted;
            private set => SetProperty(ref signInStarted, value);
        }

        public string SuggestionEmail
        {
            get => suggestionEmail;
            set => SetProperty(ref suggestionEmail, value);
        }

        #endregion

        #region Command Properties
        public ICommand RegisterCommand { get; }
        public ICommand SignInCommand { get; }

        public ICommand ApplySuggestionCommand => applySuggestionCommand ??= new DelegateCommand(ApplySuggestion);
        #endregion

        #region Commands

        public override void OnDialogOpened(IDialogParameters parameters)
        {
            // With parameters of any other type, the fields keep their defaults (0 days, null flow
            // data and trigger), and those values still reach analytics and the trial-started
            // dialog.
            if (parameters is TrialDurationParameters trialDurationParameters)
            {
                trialPeriod = trialDurationParameters.TrialDays;
                userFlowData = trialDurationParameters.UserFlowData;
                userTrigger = trialDurationParameters.UserTrigger;
            }

            ga4Analytics.TrackPremiumShownStep1(userFlowData, ScreenName, "start trial w/o cc");
        }

        private void ApplySuggestion()
        {
            // This goes through the Email setter, so doubleCheck is cleared and the suggested
            // address is validated by the server again on the next Register rather than accepted
            // as it stands.
            Email = SuggestionEmail;
        }

        /// <summary>
        /// Runs as async void from the DelegateCommand; IsBusy stays true for the whole run, which
        /// disables both commands through their observers.
        /// </summary>
        private async void Register()
        {
            IsBusy = true;

            // On a click while a double-check is pending, the user must confirm the address; if
            // they do not, the run ends here with the current error text still shown.
            if (doubleCheck && ShowConfirmEmailDialog() != GaldeTixResult.Confirm)
            {
                IsBusy = false;
                return;
            }

            ErrorText = string.Empty;
            SuggestionEmail = string.Empty;
            // Stays null when the validation call throws; the error is logged and registration
            // goes ahead as if the address were valid.
            ValidateEmailData emailData = null;
            // Server validation happens only when no double-check is pending. Example: a first
            // click returns the suggestion status, which sets doubleCheck; a second click on the
            // unchanged address asks for confirmation and, if confirmed, reaches RegisterCore
            // through the else branch.
            if (!doubleCheck)
            {
                try
                {
                    emailData = await brivoViaService.Api.ValidateEmail(
                        appInfo.AppSecret,
                        Email,
                        "Trial without card",
                        CancellationToken.None);
                }
                catch (Exception ex)
                {
                    logger.LogError("Failed to validate email.", ex);
                }

                if (emailData == null)
                {
                    await RegisterCore();
                }
                else
                {
                    await ProcessEmailValidation(emailData);
                }
            }
            else
            {
                await RegisterCore();
            }

            IsBusy = false;
        }

        private async Task ProcessEmailValidation(ValidateEmailData emailData)
        {
            // The double-check and suggestion statuses only set state and text, and only the valid
            // status goes on to register. The invalid status leaves doubleCheck false, so the next
            // click validates again.
            switch (emailData.Type)
            {
                case DoubleCheckErrorStatus:
                    doubleCheck = true;
                    ErrorText = LocalizersRegistry.Localize("EmailValidationDoubleCheck");
                    break;
                case ValidStatus:
                    await RegisterCore();
                    break;
                case InvalidStatus:
                    ErrorText = LocalizersRegistry.Localize("EmailValidationInvalid");
                    break;
                case SuggestionStatus:
                    doubleCheck = true;
                    SuggestionEmail = emailData.Suggestion;
                    ErrorText = LocalizersRegistry.Localize("EmailValidationSuggestion");
                    break;
            }
        }

        private GaldeTixResult ShowConfirmEmailDialog()
        {
            // Returns the user's answer synchronously; Register treats any answer but Confirm as a
            // cancel.
            return GaldeTix.Show(
                string.Format(LocalizersRegistry.Localize("EmailRegistration_ConfirmEmailDescription"), Email),
                LocalizersRegistry.Localize("EmailRegistration_ConfirmEmailTitle"),
                GaldeTixButton.ConfirmCancel,
                GaldeTixImage.Question);
        }

        /// <summary>
        /// Every exception from the steps below is caught and shown as ErrorText instead of being
        /// rethrown.
        /// </summary>
        private async Task RegisterCore()
        {
            try
            {
                var response = await brivoViaService.Api.RegisterOrSignInNoPassword(Email, CancellationToken.None);

                // The login response is handled and saved to the single-sign store before the
                // trial is requested, so a failed trial step still leaves that login data in
                // place.
                await loginDataHandler.Handle(response, LoginType, CancellationToken.None, null, null, ClickedBy);

                SaveUserData(response);

                ga4Analytics.TrackLoginSuccess(LoginKind.BrivoVia.ToString(), ClickedBy);

                string trialConfig = trialWithoutCardConfigProvider.GetTrialWithoutCardConfiguration().TrialWithoutCardInApp;

                var trialProcessResult = await trialSubscriptionProcessor.Process(
                    trialConfig,
                    userFlowData,
                    CancellationToken.None);

                if (trialProcessResult.TrialStarted)
                {
                    await HandleSuccessfulPayment();
                }
                else
                {
                    // If the trial did not start, the processor's own error text is shown and the
                    // dialog stays open.
                    ErrorText = trialProcessResult.ErrorText;
                }
            }
            catch (ServerCodeErrorException ex) when (ex.Code
                is ApiErrorCode.EMAIL_ALREADY_EXISTS or ApiErrorCode.CONTACT_ALREADY_EXISTS)
            {
                // Server codes for an existing account get a dedicated message; other server codes
                // skip this filtered clause and reach the later ones.
                ErrorText = LocalizersRegistry.Localize("EmailRegistration_AccountAlreadyExist");
            }
            catch (MiraLor.BrivoVia.Errors.BrivoViaException ex)
            {
                ErrorText = ex.GetLocalizedErrorMessage();
            }
            catch (Exception ex)
            {
                logger.LogError(ex);
                // Any other failure is logged and replaced by a generic localized message.
                ErrorText = LocalizersRegistry.Localize("OSM_GenericErrorMessage");
            }
        }

        private void SaveUserData(LoginData response)
        {
            // A fresh store comes from the factory on each call and is disposed when this method
            // ends.
            using var store = singleSignStoreFactory();
            store.Save(response.AccountId, response.Token, LoginType);
        }

        private async Task HandleSuccessfulPayment()
        {
            // Purchase state is refreshed before closing; the trial-started dialog then receives
            // the same trial length, flow data and trigger that this dialog received.
            await brivoViaService.RefreshPurchase();

            RaiseRequestClose(null);

            var dialogParams = new TrialDurationParameters(
                trialPeriod, userFlowData, userTrigger);

            dialogsService.ShowTrialWithoutCardStartedDialog(dialogParams);
        }

        /// <summary>
        /// A local format check gates the button; the server validation in Register is a separate,
        /// later step.
        /// </summary>
        private bool CanRegister() =>
            !IsBusy && !string.IsNullOrWhiteSpace(Email) && emailValidator.IsValid(Email);

        /// <summary>
        /// Unlike Register, a failed trial start here shows a message box and closes this dialog
        /// instead of setting ErrorText.
        /// </summary>
        private async void SignIn()
        {
            try
            {
                IsBusy = true;
                SignInStarted = true;

                var loginParameters = new LoginDialogParameters("Email registration dialog");

                // The login state is read after this call returns; if the user is not logged in,
                // nothing else happens and only the finally block runs.
                dialogsService.ShowLoginDialog(loginParameters);

                if (brivoViaService.User.IsLogged)
                {
                    try
                    {
                        string trialConfig = trialWithoutCardConfigProvider.GetTrialWithoutCardConfiguration().TrialWithoutCardInApp;

                        var trialProcessResult = await trialSubscriptionProcessor.Process(
                            trialConfig,
                            userFlowData,
                            CancellationToken.None);

                        if (trialProcessResult.TrialStarted)
                        {
                            // Same success path as HandleSuccessfulPayment: refresh, close, then
                            // open the trial-started dialog.
                            await brivoViaService.RefreshPurchase();

                            RaiseRequestClose(null);

                            var dialogParams = new TrialDurationParameters(
                                trialPeriod, userFlowData, userTrigger);

                            dialogsService.ShowTrialWithoutCardStartedDialog(dialogParams);
                        }
                        else
                        {
                            GaldeTix.Show(trialProcessResult.ErrorText, LocalizersRegistry.Localize("ErrorTitle"),
                                GaldeTixButton.OK,
                                GaldeTixImage.Error);

                            RaiseRequestClose(null);
                        }
                    }
                    catch (Exception ex)
                    {
                        logger.LogError(ex);
                        GaldeTix.Show(LocalizersRegistry.Localize("OSM_GenericErrorMessage"),
                            LocalizersRegistry.Localize("ErrorTitle"),
                            GaldeTixButton.OK,
                            GaldeTixImage.Error);

                        RaiseRequestClose(null);
                    }
                }
            }
            finally
            {
                // Reset in finally so the commands are re-enabled even if something before the
                // inner try throws.
                IsBusy = false;
                SignInStarted = false;
            }
        }
        #endregion
    }
}
