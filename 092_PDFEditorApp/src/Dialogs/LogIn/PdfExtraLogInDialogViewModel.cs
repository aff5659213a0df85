/*
 * Login wizard view model for the PDF editor that adds a mandatory-login mode on top of
 * LoginDialogViewModel. OnDialogOpened reads the label and the mandatory flag from
 * LoginDialogParameters. While login is mandatory, IsCloseEnabled is true only on the
 * AccountNotVerified step, and CanClose asks whether to exit the application. Closing the dialog
 * then clears the onboarding flag and reports the finish to analytics. The factory overrides give
 * the base the 2023 select-login and create-account view models and the social login view models,
 * each built with this view model and its services.
 */
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Framework.Wpf.DialogService;
using MiraLor;
using MiraLor.AppMode;
using MiraLor.Help;
using QuareFen.Account.Product;
using QuareFen.Authorization.AppleApi;
using QuareFen.Authorization.FacebookApi;
using QuareFen.Constants.AppInfo;
using MiraLor.AppMode.Purchases;
using MiraLor.Controls.Dialogs;
using MiraLor.Controls.Dialogs.EmailConsent;
using MiraLor.Controls.Dialogs.Login;
using MiraLor.Controls.Dialogs.Login.CreateAccount;
using MiraLor.Controls.Dialogs.Login.OneOff;
using MiraLor.Controls.Dialogs.Login.SelectLogin;
using MiraLor.Controls.Dialogs.Login.WebLogin;
using MiraLor.DialogServices;
using MiraLor.DialogServices.Parameters;
using MiraLor.BrivoVia;
using QuareFen.BrivoVia;
using MiraLor.BrivoVia.AppInfo;
using MiraLor.OfficeSuiteUrl;
using MiraLor.Partners;
using MiraLor.SingleSign;
using MiraLor.Utils.Analytics;
using PDFCommon.Utils;
using System;
using System.Windows;
using System.Windows.Threading;

namespace PDFEditorApp.Dialogs.LogIn
{
  internal class PdfExtraLogInDialogViewModel : LoginDialogViewModel
  {
    /// <summary>
    /// Own copies of constructor services, kept for the factory overrides; other values those
    /// overrides pass, such as ga4Analytics and clickedBy, come from the base class.
    /// </summary>
    private readonly QuareFen.Core.Contracts.Interfaces.ILogger logger;
    private readonly IPurchaseVerifier purchaseVerifier;
    private readonly IBrivoViaService brivoVia;
    private readonly ILoginDataHandler loginDataHandler;

    private readonly IGoogleClientId googleClientId;
    private readonly Func<FacebookAuthorization> facebookAuthorizationFactory;
    private readonly Func<AppleAuthorization> appleAuthorizationFactory;
    private readonly IApplicationMode applicationMode;
    private readonly IReturnToApp backToAppProtocolService;
    /// <summary>
    /// Set only from LoginDialogParameters; otherwise label stays null and login is not mandatory.
    /// </summary>
    private string label;
    private bool isLoginMandatory;
    public PdfExtraLogInDialogViewModel(
      QuareFen.Core.Contracts.Interfaces.ILogger logger,
      IPartnerProvider partnerProvider,
      IPurchaseVerifier purchaseVerifier,
      IGA4Analytics ga4Analytics,
      BrivoViaAppInfo appInfo,
      IBrivoViaService brivoVia,
      ILoginDataHandler loginDataHandler,
      IOneOffPlans oneOffDetails,
      IGoogleClientId googleClientId,
      Func<ISingleSignStore> singleSignStoreFactory,
      IEmailConsentDialogProvider emailConsentDialogProvider,
      Func<FacebookAuthorization> facebookAuthorizationFactory,
      Func<AppleAuthorization> appleAuthorizationFactory,
      HelpCenter helpCenter,
      IApplicationMode applicationMode,
      IReturnToApp backToAppProtocolService
      )
        : base(logger, partnerProvider, purchaseVerifier, brivoVia, loginDataHandler, oneOffDetails, googleClientId, ga4Analytics, appInfo, singleSignStoreFactory, emailConsentDialogProvider, facebookAuthorizationFactory, appleAuthorizationFactory, helpCenter, applicationMode, backToAppProtocolService)
    {
      this.logger = logger;
      this.purchaseVerifier = purchaseVerifier;
      this.brivoVia = brivoVia;
      this.loginDataHandler = loginDataHandler;

      this.googleClientId = googleClientId;
      this.facebookAuthorizationFactory = facebookAuthorizationFactory;
      this.appleAuthorizationFactory = appleAuthorizationFactory;
      this.applicationMode = applicationMode;
      this.backToAppProtocolService = backToAppProtocolService;
    }

    public override IWizardStep CurrentStep
    {
      get => base.CurrentStep;
      protected set
      {
        // Raises IsCloseEnabled after each step change, because that property depends on the
        // current step id.
        base.CurrentStep = value;
        RaisePropertyChanged(nameof(IsCloseEnabled));
      }
    }

    public bool IsCloseEnabled
    {
      get
      {
        // While login is mandatory, a missing step or any step other than AccountNotVerified
        // disables closing.
        if (isLoginMandatory)
          return string.Equals(CurrentStep?.Id, "AccountNotVerified");

        return true;
      }
    }

    public override void OnDialogOpened(IDialogParameters parameters)
    {
      // Reads the parameters before calling the base, so the mode and label are already in place
      // when the base handling runs.
      if (parameters is LoginDialogParameters loginDialogParameters)
      {
        label = loginDialogParameters.Label;
        isLoginMandatory = loginDialogParameters.IsLoginMandatory;
      }

      base.OnDialogOpened(parameters);
    }

    /// <summary>
    /// Called by the dialog's close button handler. In mandatory mode, a warning prompt asks
    /// whether to exit the application. OK schedules Environment.Exit(0) at ApplicationIdle
    /// priority, so the exit runs after the current close handling returns, and CanClose returns
    /// true. Cancel returns false and keeps the dialog open.
    /// </summary>
    internal bool CanClose()
    {
      if (isLoginMandatory)
      {
        var result = GaldeTix.Show("Exit the application?", EldaNix.ApplicationName, GaldeTixButton.OKCancel, GaldeTixImage.Warning);
        if (result == GaldeTixResult.OK)
        {
          Application.Current.Dispatcher.BeginInvoke(() =>
          {
            Environment.Exit(0);
          }, System.Windows.Threading.DispatcherPriority.ApplicationIdle);
        }
        return result == GaldeTixResult.OK;
      }
      return true;
    }

    /// <summary>
    /// Supplies the base with the 2023 select-login view model, passing this view model and the
    /// step to return to.
    /// </summary>
    protected override SelectLoginViewModel CreateSelectLoginViewModel(string backStep)
    {
      return new SelectLoginViewModelUpdate2023(
        this,
        backStep,
        brivoVia,
        loginDataHandler,
        logger,
        purchaseVerifier,
        ga4Analytics,
        clickedBy,
        singleSignStoreFactory,
        emailConsentDialogProvider,
        applicationMode
        );
    }

    /// <summary>
    /// Supplies the 2023 create-account view model, also passing appInfo and description taken from
    /// the base.
    /// </summary>
    protected override CreateAccountViewModel GetCreateAccountViewModel(string backStep)
    {
      return new CreateAccountViewModelUpdate2023(
        this,
        backStep,
        brivoVia,
        loginDataHandler,
        logger,
        purchaseVerifier,
        ga4Analytics,
        appInfo,
        singleSignStoreFactory,
        emailConsentDialogProvider,
        clickedBy,
        applicationMode,
        description
        );
    }

    /// <summary>
    /// Social login view models use the current step id as their back step, so a current step must
    /// exist when they are created, or CurrentStep.Id throws.
    /// </summary>
    protected override AppleLoginViewModel CreateAppleLoginViewModel()
    {
      return new AppleLoginViewModel(this, CurrentStep.Id, brivoVia, loginDataHandler, logger, purchaseVerifier, ga4Analytics, clickedBy, singleSignStoreFactory, appleAuthorizationFactory, emailConsentDialogProvider, applicationMode, backToAppProtocolService);
    }

    protected override FacebookLoginViewModel CreateFacebookLoginViewModel()
    {
      return new FacebookLoginViewModel(this, CurrentStep.Id, brivoVia, loginDataHandler, logger, purchaseVerifier, ga4Analytics, clickedBy, singleSignStoreFactory, facebookAuthorizationFactory, emailConsentDialogProvider, applicationMode, backToAppProtocolService);
    }

    protected override GoogleLoginViewModel CreateGoogleLoginViewModel()
    {
      return new GoogleLoginViewModel(this, CurrentStep.Id, googleClientId, brivoVia, loginDataHandler, logger, purchaseVerifier, ga4Analytics, clickedBy, singleSignStoreFactory, emailConsentDialogProvider, applicationMode, backToAppProtocolService);
    }

    /// <summary>
    /// In mandatory mode, for any dialog result, this clears SettingsHelper.OnboardingStarted and
    /// sends the mandatory-login-finished event with the label before the base closes the dialog.
    /// </summary>
    protected override void OnRequestClose(IDialogResult dialogResult)
    {
      if (isLoginMandatory)
      {
        SettingsHelper.OnboardingStarted = false;
        ga4Analytics.TrackMandatoryLoginFinished(label);
      }

      base.OnRequestClose(dialogResult);
    }
  }
}
