/*
 * Runs the Google sign-in step of the web login wizard by overriding ReceiveCodeAsync, which the
 * WebLoginViewModel base calls to obtain an authorization result. The override builds a localized
 * template for the page shown in the browser after the user signs in with Google, then lets
 * GoogleAuthorization receive the code using the stored client id and that page. The client id is
 * read once in the constructor. The back-to-app protocol URI is fetched again on every call and
 * becomes the target of the page's button.
 */
using System;
using System.Threading;
using MiraLor.Controls.Dialogs.Login;
using QuareFen.BrivoVia;
using MiraLor.SingleSign;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Authorization.Data;
using QuareFen.Authorization.Responses;
using QuareFen.Authorization.GoogleApi;
using System.Threading.Tasks;
using MiraLor.AppMode.Purchases;
using MiraLor.Utils.Analytics;
using OfficeSuite.BrivoVia.Data;
using MiraLor.Controls.Dialogs.Login.WebLogin;
using MiraLor.Controls.Dialogs.EmailConsent;
using MiraLor.AppMode;

namespace MiraLor.Controls.Dialogs;

public class GoogleLoginViewModel : WebLoginViewModel
{
  private readonly string googleClientId;
  private readonly IReturnToApp backToAppProtocolService;

  public GoogleLoginViewModel(
    IStepTransition stepTransition,
    string defaultNavigateBackStep,
    IGoogleClientId googleClientId,
    IBrivoViaService brivoVia,
    ILoginDataHandler loginDataHandler,
    ILogger logger,
    IPurchaseVerifier purchaseVerifier,
    IGA4Analytics ga4Analytics,
    string clickedBy,
    Func<ISingleSignStore> singleSignStoreFactory,
    IEmailConsentDialogProvider emailConsentDialogProvider,
    IApplicationMode applicationMode,
    IReturnToApp backToAppProtocolService) : base(
      stepTransition,
      defaultNavigateBackStep,
      brivoVia,
      loginDataHandler,
      logger,
      purchaseVerifier,
      ga4Analytics,
      clickedBy,
      singleSignStoreFactory,
      emailConsentDialogProvider,
      applicationMode)
  {
    // The id is resolved once at construction, so every later ReceiveCodeAsync call reuses this
    // value.
    this.googleClientId = googleClientId.Get();
    this.backToAppProtocolService = backToAppProtocolService;
  }

  public override string Id => "GoogleLogin";
  /// <summary>
  /// Passed to the shared login handling as the kind used for analytics, single-sign saving and the
  /// sign-in attempt.
  /// </summary>
  protected override LoginKind LoginType => LoginKind.google;

  protected override async Task<AutorizationResult> ReceiveCodeAsync(CancellationToken cancellationToken)
  {
    // Success and error texts both sit in the template, so the same response provider can render
    // whichever page the authorization outcome needs. The button URI points back to this
    // application.
    HttpServerResponseMessageTemplates template = new HttpServerResponseMessageTemplates()
    {
      ProviderName = "Google",
      Title = QuareFen.Localization.Resources.SharedStrings.GoogleAuthResponseTitle,
      ReponseTemplate = LoginPageResponse.GetResponseTemplate(),
      SuccessHeading = QuareFen.Localization.Resources.SharedStrings.GoogleLoginSuccessResponseBodyGreeting,
      SuccessText = QuareFen.Localization.Resources.SharedStrings.GoogleLoginSuccessResponseBody,
      ErrorHeading = QuareFen.Localization.Resources.SharedStrings.ErrorOccuredTitle,
      ErrorText = QuareFen.Localization.Resources.SharedStrings.GenericLoginErrorResponseBody,
      ButtonText = QuareFen.Localization.Resources.SharedStrings.BackToAppButtonTitle,
      ButtonProtocolUri = backToAppProtocolService.GetProtocolUri()
    };

    var authorization = new GoogleAuthorization();
    // The caller's cancellation token is handed straight to the authorization call, and its result
    // is returned unchanged.
    var result = await authorization.ReceiveCodeAsync(googleClientId, new FormattedTemplateHttpServerResponseProvider(template), cancellationToken);
    return result;
  }
}
