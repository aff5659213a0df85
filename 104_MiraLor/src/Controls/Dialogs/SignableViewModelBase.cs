/*
 * Holds the login logic shared by wizard steps that sign a user in. Login calls the service API,
 * reports any failure to analytics and rethrows it, and on success passes the data to HandleLogin.
 * HandleLogin gives the data to the login handler and picks the next wizard state and its
 * arguments from the subscription link and key activation outcomes. It then saves single-sign
 * data, checks for a previous one-off edition or a device limit, tracks success, moves the wizard,
 * and only after that runs email consent. The two outcome lambdas share the captured locals
 * nextState and arguments, and they run in a fixed order.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MiraLor.Controls.Dialogs.Login;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.BrivoVia;
using QuareFen.BrivoVia.Data.Extensions;
using MiraLor.SingleSign;
using MiraLor.AppMode.Purchases;
using MiraLor.Utils.Analytics;
using OfficeSuite.BrivoVia.Data;
using OfficeSuite.BrivoVia.Data.SavePayment;
using OfficeSuite.BrivoVia.Extensions;
using MiraLor.Controls.Dialogs.DialogStepTransitions;
using MiraLor.Controls.Dialogs.EmailConsent;
using MiraLor.Controls.Dialogs.Login.AssociateSubscription;
using MiraLor.AppMode;
using MiraLor.Controls.Dialogs.TransitionArguments;
using MiraLor.Utils;

namespace MiraLor.Controls.Dialogs;

/// <summary>
///     Base view model for viewmodels that are capable of logging in
/// </summary>
public abstract class SignableViewModelBase : WizardStepViewModel
{
  protected readonly ILogger logger;
  protected readonly IBrivoViaService brivoViaService;
  protected readonly ILoginDataHandler loginDataHandler;
  protected readonly Func<ISingleSignStore> singleSignStoreFactory;
  protected readonly IGA4Analytics ga4Analytics;
  protected IEmailConsentDialogProvider emailConsentDialogProvider;

  private readonly IApplicationMode applicationMode;
  private readonly IPurchaseVerifier purchaseVerifier;
  private string errorMessage;

  public SignableViewModelBase(
    IStepTransition stepTransition,
    string defaultNavigateBackStep,
    IBrivoViaService brivoViaService,
    ILoginDataHandler loginDataHandler,
    ILogger logger,
    IPurchaseVerifier purchaseVerifier,
    IGA4Analytics ga4Analytics,
    Func<ISingleSignStore> singleSignStoreFactory,
    IEmailConsentDialogProvider emailConsentDialogProvider,
    IApplicationMode applicationMode) : base(stepTransition, defaultNavigateBackStep)
  {
    this.logger = logger;
    this.brivoViaService = brivoViaService;
    this.loginDataHandler = loginDataHandler;
    this.purchaseVerifier = purchaseVerifier;
    this.ga4Analytics = ga4Analytics;
    this.singleSignStoreFactory = singleSignStoreFactory;
    this.emailConsentDialogProvider = emailConsentDialogProvider;
    this.applicationMode = applicationMode;
  }

  public string ErrorMessage
  {
    get => errorMessage;
    protected set => SetProperty(ref errorMessage, value);
  }

  protected async Task EnsureLogout()
  {
    await this.brivoViaService.TryLogout();
  }

  /// <summary>
  /// The try also wraps HandleLogin, so a failure after the API call succeeds is still tracked as a
  /// failed login. Server code errors are tracked with their code, and every exception is rethrown
  /// unchanged to the caller.
  /// </summary>
  protected async Task Login(string id, string password, LoginKind loginKind, string clickedBy, CancellationToken token)
  {
    try
    {
      LoginData loginData = await this.brivoViaService.Api.Login(id, password, token);
      await HandleLogin(loginData, loginKind, token, clickedBy);
    }
    catch (MiraLor.BrivoVia.Errors.ServerCodeErrorException e)
    {
      this.ga4Analytics.TrackLoginFailed(e.Code.ToString(), loginKind.ToString(), clickedBy);
      throw;
    }
    catch (Exception)
    {
      this.ga4Analytics.TrackLoginFailed(loginKind.ToString(), clickedBy);
      throw;
    }
  }

  protected async Task HandleLogin(LoginData loginData, LoginKind loginType, CancellationToken cancellationToken, string clickedBy)
  {
    // These are the defaults, used when neither outcome below changes them: go to "Finish" with
    // null arguments.
    var nextState = "Finish";
    ITransitionArguments arguments = null;

    // Maps the payment status to a state: "paymentAlreadyExistsForThisUser" keeps the current
    // state, "ok" goes to "UwpSignInSucceeded", "paymentAlreadyExistsForAnotherUser" goes to
    // "PurchaseAssociatedToAnotherUser", and any other status goes to
    // "AssociateSubscriptionFailed" with the payment result as arguments.
    Action<SavePaymentResult> SubscribeSaveOneOffPaymentOutcome = (paymentResult) =>
    {
      if (paymentResult.Status != "paymentAlreadyExistsForThisUser")
      {
        if (paymentResult.Status == "ok")
        {
          arguments = new ProfileContext(loginData.Profile.CurrentAlias) as ITransitionArguments;
          nextState = "UwpSignInSucceeded";
          return;
        }

        arguments = new AssociationResultArguments(paymentResult, loginData.Profile.CurrentAlias);
        nextState = nextState = paymentResult.Status == "paymentAlreadyExistsForAnotherUser" ? "PurchaseAssociatedToAnotherUser" : "AssociateSubscriptionFailed";
      }
    };

    // Read before the handler runs, so the ProfileContext built below carries the one-off flag as
    // it was when HandleLogin started.
    var isOneOffBeforeSignIn = this.applicationMode.IsOneOff;

    // Runs after the payment outcome. It switches to "UwpSignInSucceeded" only when accounts were
    // merged and that state is not already set, so it can replace a failure state chosen by the
    // payment step.
    Action<CreateSubscriptionWithKeyResult> subscribeAssociateSubscriptionWithKeyToAccountOutcome = (subscriptionWithKeyResult) =>
    {
      if (nextState != "UwpSignInSucceeded" && subscriptionWithKeyResult.IsAccountsMerged())
      {
        arguments = new ProfileContext(loginData.Profile.CurrentAlias, isOneOffBeforeSignIn) as ITransitionArguments;
        nextState = "UwpSignInSucceeded";
      }
    };

    var result = await this.loginDataHandler.HandleAsync(new SignInAttempt(loginData, loginType, false, clickedBy), cancellationToken);

    // An exception from either outcome lambda is logged and swallowed, and the login goes on with
    // whatever state was set before the throw.
    if (result.SubscriptionLink != null)
    {
      try
      {
        SubscribeSaveOneOffPaymentOutcome(result.SubscriptionLink);
      }
      catch (Exception queryFeaturesException)
      {
        this.logger.LogError("Subscription failed!", queryFeaturesException);
      }
    }

    if (result.KeyActivation != null)
    {
      try
      {
        subscribeAssociateSubscriptionWithKeyToAccountOutcome(result.KeyActivation);
      }
      catch (Exception publisherIdException)
      {
        this.logger.LogError($"Activation key association failed with exception: {publisherIdException}");
      }
    }

    var features = result.Features;

    try
    {
      // A failure to save single-sign data only logs a warning and does not stop the sign-in.
      this.singleSignStoreFactory().Save(loginData.AccountId, loginData.Token, loginType);
    }
    catch (Exception ex)
    {
      this.logger.LogWarn($"Single sign failed: {ex}");
    }

    // A previous one-off edition without premium overrides any state chosen above, and the
    // device-limit check is then skipped.
    if (this.applicationMode.IsPreviousOneOff && !this.applicationMode.IsPremium)
    {
      nextState = "InvalidOneOff";
      arguments = new InvalidOneOffArguments(this.applicationMode.PreviousOneOffEdition);
    }
    else
    {
      ShowTooManyDevicesIfNeeded(features);
    }

    this.ga4Analytics.TrackLoginSuccess(loginType.ToString(), clickedBy);

    // The wizard moves before email consent is awaited, so the consent flow runs after the new
    // step is shown.
    this.stepTransition.GoToState(nextState, arguments);

    await this.emailConsentDialogProvider.ExecuteEmailConsent();
  }

  /// <summary>
  /// Converts the features into a purchase info model and lets the purchase verifier decide.
  /// </summary>
  protected bool IsPurchasePremium(FeaturesResult features)
  {
    return this.purchaseVerifier.IsPremium(features.ToPurchaseInfo().ToPurchaseInfoModel());
  }

  private void ShowTooManyDevicesIfNeeded(ExtendedFeaturesResult features)
  {
    var product = features.UserFeatures;
    // Only the first key entry counts as the seat. With no keys, an empty FeaturesResult is used
    // instead.
    var seat = features.Keys.Any() ? features.Keys.First().Value : new FeaturesResult();
    // The dialog appears only when neither status is "yes" and at least one is "tooManyDevices".
    // For example, product "no" with seat "tooManyDevices" shows it, while product "yes" with seat
    // "tooManyDevices" does not. ShowDialog is modal, so it blocks before analytics and the state
    // change.
    if (product.Status != "yes" && seat.Status != "yes")
    {
      if (product.Status == "tooManyDevices" || seat.Status == "tooManyDevices")
      {
        new RestrictedByDeviceLimitDialog().ShowDialog();
      }
    }
  }
}
