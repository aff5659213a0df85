/*
 * View model for an account-creation dialog step. It gathers a full name, an email and a password
 * read from an IPasswordFeed, and enables sign-up only while those inputs pass local checks.
 * SignUp checks whether the address is taken, asks the server to validate it, registers, passes
 * the login to loginDataHandler, saves single sign-on data and moves to the next step. Server
 * email verdicts come back as exceptions that SignUp turns into an inline error, a suggestion or a
 * confirm-again state. The doubleCheck flag links one attempt to the next: once it is set, the
 * next SignUp first asks the user to confirm the address and Register skips server validation.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using MiraLor.Controls.Dialogs.Login;
using QuareFen.Constants.AppInfo;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Localization.Resources;
using QuareFen.BrivoVia;
using OfficeSuite.BrivoVia.Contracts;
using MiraLor.SingleSign;
using MiraLor.AppMode.Purchases;
using MiraLor.AppMode;
using MiraLor.Exceptions;
using MiraLor.BrivoVia;
using MiraLor.Controls.Dialogs.EmailConsent;
using MiraLor.Controls.Dialogs.DialogStepTransitions;
using MiraLor.Controls.Dialogs.TransitionArguments;
using MiraLor.Utils.Analytics;
using OfficeSuite.BrivoVia.Data;
using OfficeSuite.BrivoVia.Extensions;
using Prism.Commands;

namespace MiraLor.Controls.Dialogs;

public class CreateAccountViewModel : SignableViewModelBase
{
    private readonly BrivoViaAppInfo appInfo;
    private readonly string clickedBy;
    private readonly IApplicationMode applicationMode;
    private DelegateCommand _signInNowCommand;
    private DelegateCommand<IPasswordFeed> _signUpCommand;
    private DelegateCommand applySuggestionCommand;
    private string _fullName;
    private string _email;
    private string suggestionEmail;
    private bool _isPasswordEmpty = true;
    /// <summary>
    /// Set when validation answered "suggestion" or "doubleCheckWithUser"; every change to Email
    /// clears it again.
    /// </summary>
    private bool doubleCheck;
    private string errorMessageEmail;
    /// <summary>
    /// Holds the address the server rejected as invalid, so IsSignUpEnabled stays false until Email
    /// differs from it.
    /// </summary>
    private string mscInvalidEmail;
    public CreateAccountViewModel(IStepTransition stepTransition, string defaultNavigateBackStep,
        IBrivoViaService brivoViaService, ILoginDataHandler loginDataHandler, ILogger logger,
        IPurchaseVerifier purchaseVerifier, IGA4Analytics ga4Analytics, BrivoViaAppInfo appInfo,
        Func<ISingleSignStore> singleSignStoreFactory, IEmailConsentDialogProvider emailConsentDialogProvider,
        string clickedBy, IApplicationMode applicationMode, string description = "") : base(stepTransition,
        defaultNavigateBackStep, brivoViaService, loginDataHandler, logger, purchaseVerifier, ga4Analytics, 
        singleSignStoreFactory, emailConsentDialogProvider, applicationMode)
    {
        this.appInfo = appInfo;
        this.clickedBy = clickedBy;
        this.applicationMode = applicationMode;
        Description = description;
    }

    public override string Id => "CreateAccount";
    /// <summary>
    /// Each command is created on first read and reused afterwards.
    /// </summary>
    public ICommand SignInNowCommand => _signInNowCommand ?? (_signInNowCommand = new DelegateCommand(SignInNow));
    public ICommand SignUpCommand => _signUpCommand ?? (_signUpCommand = new DelegateCommand<IPasswordFeed>(SignUp));
    public ICommand ApplySuggestionCommand => applySuggestionCommand ?? (applySuggestionCommand = new DelegateCommand(ApplySuggestion));

    public string FullName
    {
        get => _fullName;
        set
        {
            SetProperty(ref _fullName, value);
            // Raised by hand because IsSignUpEnabled is computed and depends on this value.
            RaisePropertyChanged(nameof(IsSignUpEnabled));
        }
    }

    public string Email
    {
        get => _email;
        set
        {
            // Earlier validation results belong to the previous text, so they are cleared before
            // the new value is stored; clearing doubleCheck makes the next sign-up validate on the
            // server again.
            ErrorMessageEmail = null;
            SuggestionEmail = null;
            doubleCheck = false;
            SetProperty(ref _email, value);
            RaisePropertyChanged(nameof(IsSignUpEnabled));
        }
    }

    public string SuggestionEmail
    {
        get => suggestionEmail;
        set => SetProperty(ref suggestionEmail, value);
    }

    public bool IsPasswordEmpty
    {
        get => _isPasswordEmpty;
        set
        {
            SetProperty(ref _isPasswordEmpty, value);
            RaisePropertyChanged(nameof(IsSignUpEnabled));
        }
    }

    public bool IsSignUpEnabled => !IsBusy
                                   && !IsPasswordEmpty
                                   && !string.IsNullOrWhiteSpace(FullName)
                                   && EmailAddress.IsWellFormed(Email)
                                   && Email != MscInvalidEmail;

    public string Description { get; }

    public string ErrorMessageEmail
    {
        get => errorMessageEmail;
        set => SetProperty(ref errorMessageEmail, value);
    }

    public string MscInvalidEmail
    {
        get => mscInvalidEmail;
        // The callback fires only when the stored value changes, keeping IsSignUpEnabled in step
        // with it.
        set => SetProperty(ref mscInvalidEmail, value, () => RaisePropertyChanged(nameof(IsSignUpEnabled)));
    }

    public override void OnNavigatedFrom()
    {
        ErrorMessage = null;
        // The password box is empty when the step is shown again, so the button must start
        // disabled.
        IsPasswordEmpty = true;
    }

    public override void OnNavigatedTo(string navigateFrom, ITransitionArguments arguments)
    {
        if (arguments is LoginModeContext loginModeContext)
        {
            // Goes through the Email setter, so any old error, suggestion or doubleCheck state is
            // cleared too.
            Email = loginModeContext.Email;
        }
    }

    protected virtual async void SignUp(IPasswordFeed passwordFeed)
    {
        IsBusy = true;
        await EnsureLogout();
        try
        {
            // If the user declines the confirmation dialog, the attempt stops; the finally block
            // still clears IsBusy.
            if (doubleCheck && !ConfirmEmail())
            {
                return;
            }

            ErrorMessage = null;
            ErrorMessageEmail = null;
            SuggestionEmail = null;
            // Clearing MscInvalidEmail lets a corrected address be checked again.
            MscInvalidEmail = null;
            var password = passwordFeed.GetPassword();

            var result = await Register(password);

            // Defaults used when neither callback below changes them: go to "Finish" with no
            // arguments.
            var logInTransitionType = "Finish";
            ITransitionArguments logInTransitionArguments = null;

            // "paymentAlreadyExistsForThisUser" keeps the default, "ok" goes to the
            // created-account step with the profile alias, and any other status goes to an
            // association-result step that tells another user's purchase apart from other
            // failures.
            Action<OfficeSuite.BrivoVia.Data.SavePayment.SavePaymentResult> subscriptionSuccessAction = paymentResult =>
            {
                switch (paymentResult.Status)
                {
                    case "paymentAlreadyExistsForThisUser":
                        break;
                    case "ok":
                        logInTransitionArguments = new ProfileContext(result.Profile.CurrentAlias);
                        logInTransitionType = "UwpAccountCreatedSuccessfully";
                        break;
                    default:
                        logInTransitionArguments = new Login.AssociateSubscription.AssociationResultArguments(paymentResult, result.Profile.CurrentAlias);
                        logInTransitionType = paymentResult.Status == "paymentAlreadyExistsForAnotherUser"
                            ? "PurchaseAssociatedToAnotherUser"
                            : "AssociateSubscriptionFailed";
                        break;
                }
            };
            // Read before HandleAsync runs, so the ProfileContext built below records the mode
            // from before login handling.
            var isOneOffBeforeSignIn = applicationMode.IsOneOff;
            Action<CreateSubscriptionWithKeyResult> activationKeySuccessAction = subscriptionWithKeyResult =>
            {
                // Key activation overrides the target only when the subscription step has not
                // already chosen the created-account step and the accounts were merged.
                if (logInTransitionType != "UwpAccountCreatedSuccessfully" &&
                    subscriptionWithKeyResult.IsAccountsMerged())
                {
                    logInTransitionArguments = new ProfileContext(result.Profile.CurrentAlias, isOneOffBeforeSignIn);
                    logInTransitionType = "UwpAccountCreatedSuccessfully";
                }
            };

            var loginHandlingResult = await loginDataHandler.HandleAsync(
                new SignInAttempt(result, LoginKind.email, false, clickedBy), default);

            // Subscription is handled before key activation, so the key check sees the
            // subscription's choice. Each callback is wrapped so a failure is logged and the
            // transition chosen so far is kept.
            if (loginHandlingResult.SubscriptionLink is not null)
            {
                try
                {
                    subscriptionSuccessAction(loginHandlingResult.SubscriptionLink);
                }
                catch (Exception ex)
                {
                    logger.LogError("Subscription failed!", ex);
                }
            }

            if (loginHandlingResult.KeyActivation is not null)
            {
                try
                {
                    activationKeySuccessAction(loginHandlingResult.KeyActivation);
                }
                catch (Exception ex)
                {
                    logger.LogError($"Activation key association failed with exception: {ex}");
                }
            }

            try
            {
                // A failure to save single sign-on data is only a warning; sign-up still finishes.
                singleSignStoreFactory().Save(result.AccountId, result.Token, LoginKind.email);
            }
            catch (Exception ex)
            {
                logger.LogWarn($"Single sign failed: {ex}");
            }

            TrackSignUp();
            stepTransition.GoToState(logInTransitionType, logInTransitionArguments);

            // The consent prompt runs only after the dialog has moved to its next step.
            await emailConsentDialogProvider.ExecuteEmailConsent();
        }
        catch (MiraLor.BrivoVia.Errors.ServerCodeErrorException ex) when (ex.Code == ApiErrorCode.identityNotValidatedYet)
        {
            var accountNotVerifiedContext = new EmailContext(Email);
            stepTransition.GoToState("AccountNotVerified", accountNotVerifiedContext);
        }
        catch (OperationCanceledException)
        {
        }
        catch (MiraLor.BrivoVia.Errors.BrivoViaException ex)
        {
            ErrorMessage = ex.GetLocalizedErrorMessage();
            logger.LogError($"Sign up failed with exception: {ex}");
        }
        catch (EmailValidationException ex)
        {
            ErrorMessageEmail = ex.Message;
            logger.LogError($"Email validation error: {ex}");
        }
        catch (EmailInvalidException ex)
        {
            ErrorMessageEmail = ex.Message;
            MscInvalidEmail = Email;
        }
        catch (EmailSuggestionException ex)
        {
            // The next attempt asks the user to confirm and skips server validation; the suggested
            // address can be applied with ApplySuggestion.
            doubleCheck = true;
            ErrorMessageEmail = ex.Message;
            SuggestionEmail = ex.Suggestion;
            logger.LogError($"Email validation suggestion: {ex.Suggestion}");
        }
        catch (EmailDoubleCheckException ex)
        {
            doubleCheck = true;
            ErrorMessageEmail = ex.Message;
            logger.LogError($"Email double check suggestion: {Email}");
        }
        catch (Exception ex)
        {
            ErrorMessage = ex.Message;
            logger.LogError($"Sign up failed with exception: {ex}");
        }
        finally
        {
            IsBusy = false;
            // Raised here because IsSignUpEnabled reads IsBusy, which has just changed.
            RaisePropertyChanged(nameof(IsSignUpEnabled));
        }
    }

    /// <summary>
    /// Extension point for subclasses; does nothing here.
    /// </summary>
    protected virtual void TrackSignUp()
    {
    }

    protected virtual void SignInNow() => stepTransition.GoToState("SelectLogin", null);

    protected virtual void ApplySuggestion()
    {
        if (SuggestionEmail is null)
        {
            return;
        }

        Email = SuggestionEmail.TrimEnd('?');
        ErrorMessageEmail = null;
        SuggestionEmail = null;
    }

    /// <summary>
    /// Order matters: the existence check runs first, then server validation unless the user
    /// already confirmed the address, then registration. RegisterWithName is used only when
    /// FullName has non-blank text.
    /// </summary>
    private async Task<LoginData> Register(string password)
    {
        await CheckAccountExists();
        if (!doubleCheck)
        {
            await ValidateEmail();
        }

        LoginData result = null;
        if (string.IsNullOrWhiteSpace(FullName))
        {
            result = await brivoViaService.Api.Register(Email, password, default);
        }
        else
        {
            result = await brivoViaService.Api.RegisterWithName(Email, password, FullName, default);
        }

        return result;
    }

    private async Task CheckAccountExists()
    {
        IdentityInfo result;
        try
        {
            // Lookup failures are ignored so that registration can still go ahead.
            result = await brivoViaService.Api.IdentityInfo(Email, default);
        }
        catch (Exception)
        {
            return;
        }

        if (result is not null)
        {
            // Any custom, social or verified identity means the address is taken.
            if (result.Custom || result.Facebook || result.Google || result.Verified)
            {
                throw new EmailValidationException(SharedStrings.MSCEidentityAlreadyExists);
            }
        }
    }

    private async Task ValidateEmail()
    {
        ValidateEmailData result;
        try
        {
            // A network or server failure here is only logged, so sign-up goes on without
            // validation.
            result = await brivoViaService.Api.ValidateEmail(appInfo.AppSecret, Email, "Checkout", default);
        }
        catch (Exception ex)
        {
            logger.LogError($"Email validation failed: {ex.Message}");
            // it does not throw Exception, because of user experience, please try again.
            return;
        }

        if (result is null)
        {
            logger.LogError("Email validation failed!");
            // it does not throw Exception, because of user experience, please try again.
        }
        else if (result.Type != "valid")
        {
            // Maps the verdict to the exception type SignUp handles; unknown types become a
            // general validation error.
            Exception exception = result.Type switch
            {
                "invalid" => new EmailInvalidException(SharedStrings.EmailValidationInvalid),
                "suggestion" => new EmailSuggestionException(SharedStrings.EmailValidationSuggestion, result.Suggestion),
                "doubleCheckWithUser" => new EmailDoubleCheckException(SharedStrings.EmailValidationDoubleCheck),
                _ => new EmailValidationException(SharedStrings.EmailValidationUnknown)
            };
            throw exception;
        }
    }

    private bool ConfirmEmail()
    {
        var result = new ConfirmEmailDialog
        {
            DataContext = Email,
        }.ShowDialog();

        // ShowDialog returns a nullable bool, so both null and false count as a refusal.
        return result == true;
    }
}
