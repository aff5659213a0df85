/*
 * Builds the steps of the login wizard and supplies each with the services injected here.
 * OnDialogOpened reads LoginDialogParameters into the header, description, clickedBy and firstStep
 * fields, then asks the wizard base to start on the first step. CreateStepViewModel maps each step
 * id to a fresh step view model. That view model receives this wizard as its step transition, so
 * it can move to another step by id. The factories read the fields stored at opening, so steps
 * built before OnDialogOpened would see them null. The protected factory methods are virtual so a
 * subclass can return its own step view models.
 */
namespace MiraLor.Controls.Dialogs;

using System;
using QuareFen;
using QuareFen.Account;
using QuareFen.Account.Product;
using QuareFen.Authorization;
using QuareFen.Authorization.AppleApi;
using QuareFen.Authorization.FacebookApi;
using QuareFen.Constants.AppInfo;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Framework.Wpf;
using QuareFen.Framework.Wpf.DialogService;
using QuareFen.Localization.Resources;
using QuareFen.BrivoVia;
using QuareFen.BrivoVia.Data;
using MiraLor.SingleSign;
using MiraLor.AppMode.Purchases;
using MiraLor.AppMode;
using MiraLor.Controls.Dialogs.DialogStepTransitions;
using MiraLor.Controls.Dialogs.EmailConsent;
using MiraLor.Controls.Dialogs.Login;
using MiraLor.Controls.Dialogs.Login.AssociateSubscription;
using MiraLor.Controls.Dialogs.Login.OneOff;
using MiraLor.Controls.Dialogs.Login.WebLogin;
using MiraLor.DialogServices.Parameters;
using MiraLor.Help;
using MiraLor.Partners;
using MiraLor.Utils.Analytics;
using OfficeSuite.BrivoVia.Data;

public class LoginDialogViewModel : WizardViewModel
{
    protected readonly IGA4Analytics ga4Analytics;
    protected readonly Func<ISingleSignStore> singleSignStoreFactory;
    /// <summary>
    /// Origin of the dialog taken from the parameters; it is reported to analytics and passed to
    /// most step view models.
    /// </summary>
    protected string clickedBy;
    protected string description;
    /// <summary>
    /// Text shown by the InvalidOneOff step; the constructor sets it from the shared strings, and
    /// it is protected so a subclass can replace it.
    /// </summary>
    protected string invalidOneOffDialogMessage;
    protected IEmailConsentDialogProvider emailConsentDialogProvider;
    private readonly Func<FacebookAuthorization> facebookAuthorizationFactory;
    private readonly Func<AppleAuthorization> appleAuthorizationFactory;
    private readonly IApplicationMode applicationMode;
    private readonly HelpCenter helpCenter;
    protected readonly BrivoViaAppInfo appInfo;
    private readonly ILogger logger;
    private readonly IPartnerProvider partnerProvider;
    private readonly IPurchaseVerifier purchaseVerifier;
    private readonly IBrivoViaService brivoVia;
    private readonly ILoginDataHandler loginDataHandler;
    private readonly IOneOffPlans oneOffDetails;
    private readonly IGoogleClientId googleClientId;
    private readonly IReturnToApp backToAppProtocolService;

    private string header;
    private string firstStep;

    /// <summary>
    /// Only stores the services; no step exists until the dialog opens.
    /// </summary>
    public LoginDialogViewModel(ILogger logger, IPartnerProvider partnerProvider, IPurchaseVerifier purchaseVerifier,
        IBrivoViaService brivoVia, ILoginDataHandler loginDataHandler, IOneOffPlans oneOffDetails,
        IGoogleClientId googleClientId, IGA4Analytics ga4Analytics, BrivoViaAppInfo appInfo,
        Func<ISingleSignStore> singleSignStoreFactory, IEmailConsentDialogProvider emailConsentDialogProvider,
        Func<FacebookAuthorization> facebookAuthorizationFactory, Func<AppleAuthorization> appleAuthorizationFactory,
        HelpCenter helpCenter, IApplicationMode applicationMode, IReturnToApp backToAppProtocolService)
    {
        this.logger = logger;
        this.partnerProvider = partnerProvider;
        this.purchaseVerifier = purchaseVerifier;
        this.brivoVia = brivoVia;
        this.loginDataHandler = loginDataHandler;
        this.oneOffDetails = oneOffDetails;
        this.googleClientId = googleClientId;
        this.ga4Analytics = ga4Analytics;
        this.appInfo = appInfo;
        this.singleSignStoreFactory = singleSignStoreFactory;
        this.emailConsentDialogProvider = emailConsentDialogProvider;
        this.facebookAuthorizationFactory = facebookAuthorizationFactory;
        this.appleAuthorizationFactory = appleAuthorizationFactory;
        this.helpCenter = helpCenter;
        this.applicationMode = applicationMode;
        this.backToAppProtocolService = backToAppProtocolService;
        invalidOneOffDialogMessage = SharedStrings.OneOffDialogMessage;
    }

    public override void OnWizardExplicitClose()
    {
        base.OnWizardExplicitClose();
    }

    public override void OnDialogOpened(IDialogParameters parameters)
    {
        // Parameters of any other type are ignored. The fields then stay null, IsCloseAllowed
        // stays false and no first step is initialized.
        if (parameters is LoginDialogParameters loginParameters)
        {
            this.clickedBy = loginParameters.ClickedBy;
            this.header = loginParameters.Header;
            this.description = loginParameters.Description;
            // Stored before InitializeFirstStep because CreateStepViewModel reads firstStep to
            // choose back steps for SelectLogin and CreateAccount.
            this.firstStep = loginParameters.FirstStep;

            // A mandatory login gives IsCloseAllowed false.
            this.IsCloseAllowed = !loginParameters.IsLoginMandatory;

            this.InitializeFirstStep(loginParameters.FirstStep);

            // The display is tracked once per opening, after the first step is set up.
            this.ga4Analytics.TrackLoginDialogDisplayed(this.clickedBy);
        }
    }

    /// <summary>
    /// Changed only in OnDialogOpened; it is false until a LoginDialogParameters arrives.
    /// </summary>
    public bool IsCloseAllowed { get; private set; }

    /// <summary>
    /// backStep is null unless the dialog opened on CreateAccount.
    /// </summary>
    protected virtual SelectLoginViewModel CreateSelectLoginViewModel(string backStep)
    {
        return new SelectLoginViewModel(this, backStep, this.brivoVia, this.loginDataHandler, this.logger,
            this.purchaseVerifier,
            this.ga4Analytics, this.clickedBy, this.singleSignStoreFactory, this.emailConsentDialogProvider,
            this.applicationMode);
    }

    /// <summary>
    /// The provider steps (Facebook, Google, Apple) always navigate back to SelectLogin; each
    /// receives its own authorization factory.
    /// </summary>
    protected virtual FacebookLoginViewModel CreateFacebookLoginViewModel()
    {
        return new FacebookLoginViewModel(this, "SelectLogin", this.brivoVia, this.loginDataHandler, this.logger,
            this.purchaseVerifier,
            this.ga4Analytics, this.clickedBy, this.singleSignStoreFactory, this.facebookAuthorizationFactory,
            this.emailConsentDialogProvider,
            this.applicationMode, this.backToAppProtocolService);
    }

    protected virtual GoogleLoginViewModel CreateGoogleLoginViewModel()
    {
        return new GoogleLoginViewModel(this, "SelectLogin", this.googleClientId, this.brivoVia,
            this.loginDataHandler, this.logger, this.purchaseVerifier,
            this.ga4Analytics, this.clickedBy, this.singleSignStoreFactory, this.emailConsentDialogProvider,
            this.applicationMode, this.backToAppProtocolService);
    }

    protected virtual AppleLoginViewModel CreateAppleLoginViewModel()
    {
        return new AppleLoginViewModel(this, "SelectLogin", this.brivoVia, this.loginDataHandler, this.logger,
            this.purchaseVerifier,
            this.ga4Analytics, this.clickedBy, this.singleSignStoreFactory, this.appleAuthorizationFactory,
            this.emailConsentDialogProvider,
            this.applicationMode, this.backToAppProtocolService);
    }

    /// <summary>
    /// The description from the parameters is passed here as well, so the account step can show the
    /// same text as the select step.
    /// </summary>
    protected virtual CreateAccountViewModel GetCreateAccountViewModel(string backStep)
    {
        return new CreateAccountViewModel(this, backStep, this.brivoVia, this.loginDataHandler, this.logger,
            this.purchaseVerifier, this.ga4Analytics, this.appInfo, this.singleSignStoreFactory,
            this.emailConsentDialogProvider,
            this.clickedBy, this.applicationMode, this.description);
    }

    /// <summary>
    /// A new view model is built on each call, so no state is carried over from a previous visit to
    /// the same step id. Ids outside the cases throw ArgumentException.
    /// </summary>
    protected override IWizardStep CreateStepViewModel(string stepId)
    {
        IWizardStep step = null;

        switch (stepId)
        {
            case "SelectLogin":
                // If firstStep is "CreateAccount", SelectLogin gets back step "CreateAccount" and
                // CreateAccount gets none. If the dialog opened on any other step, SelectLogin has
                // no back step and CreateAccount goes back to SelectLogin.
                var backStep = this.firstStep == "CreateAccount" ? "CreateAccount" : null;
                SelectLoginViewModel viewModel = this.CreateSelectLoginViewModel(backStep);
                viewModel.HeaderText = this.header;
                viewModel.DescriptionText = this.description;

                // The email is prefilled only for a current email login. An empty email makes
                // SelectLoginView focus the account field instead.
                if (this.brivoVia.User.LoginType == LoginType.email)
                {
                    viewModel.Email = this.brivoVia.User.Email;
                }

                step = viewModel;
                break;

            case "FacebookLogin":
                step = this.CreateFacebookLoginViewModel();
                break;

            case "GoogleLogin":
                step = this.CreateGoogleLoginViewModel();
                break;

            case "AppleLogin":
                step = this.CreateAppleLoginViewModel();
                break;

            case "CreateAccount":
                var backStepId = this.firstStep == "CreateAccount" ? null : "SelectLogin";
                step = this.GetCreateAccountViewModel(backStepId);
                break;

            // Recovery steps return to SelectLogin; the finish step also gets clickedBy, which it
            // passes on when it signs in.
            case "PasswordRecovery":
                step = new PasswordRecoveryViewModel(this, "SelectLogin", this.brivoVia, this.loginDataHandler,
                    this.logger,
                    this.purchaseVerifier, this.ga4Analytics, this.singleSignStoreFactory, this.emailConsentDialogProvider,
                    this.applicationMode);
                break;

            case "PasswordRecoveryFinish":
                step = new PasswordRecoveryFinishViewModel(this, "SelectLogin", this.brivoVia, this.loginDataHandler,
                    this.logger
                    , this.purchaseVerifier, this.ga4Analytics, this.clickedBy, this.singleSignStoreFactory, this.emailConsentDialogProvider,
                    this.applicationMode);
                break;

            // Receives only the service API and has no back step.
            case "AccountNotVerified":
                step = new AccountNotVerifiedViewModel(this, null, this.brivoVia.Api);
                break;

            case "AccountCreatedSuccessfully":
                step = new AccountCreatedViewModel(this, null, this.partnerProvider, this.brivoVia);
                break;

            case "UwpAccountCreatedSuccessfully":
                step = new MicrosoftStoreAccountCreatedViewModel(this, null, this.partnerProvider, this.brivoVia);
                break;
            case "UwpSignInSucceeded":
                step = new MicrosoftStoreSignInSucceededViewModel(this, null, this.partnerProvider, this.brivoVia);
                break;
            // Both failure ids share one view model.
            case "AssociateSubscriptionFailed":
            case "PurchaseAssociatedToAnotherUser":
                step = new AssociateSubscriptionFailedViewModel(this, null, this.logger, this.helpCenter);
                break;

            case "Progress":
                step = new ProgressViewModel(this, null);
                break;

            // Uses the message field, which a subclass may have replaced.
            case "InvalidOneOff":
                step = new InvalidOneOffViewModel(this, null, this.invalidOneOffDialogMessage, this.oneOffDetails);
                break;

            default:
                throw new ArgumentException("Not supported Login Step");
        }

        return step;
    }
}
