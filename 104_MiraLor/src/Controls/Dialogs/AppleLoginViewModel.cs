using System;
using System.Threading;
using System.Threading.Tasks;
using MiraLor.AppMode;
using MiraLor.AppMode.Purchases;
using MiraLor.Controls.Dialogs.EmailConsent;
using MiraLor.Controls.Dialogs.Login;
using MiraLor.Controls.Dialogs.Login.WebLogin;
using MiraLor.SingleSign;
using MiraLor.Utils.Analytics;
using OfficeSuite.BrivoVia.Data;
using QuareFen.Authorization.AppleApi;
using QuareFen.Authorization.Data;
using QuareFen.Authorization.Responses;
using QuareFen.BrivoVia;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Localization.Resources;

namespace MiraLor.Controls.Dialogs;

/// <summary>
/// Apple variant of the web login; the received code goes through the shared base sign-in flow.
/// </summary>
public class AppleLoginViewModel : WebLoginViewModel
{
  private readonly Func<AppleAuthorization> authorizationFactory;
  private readonly IReturnToApp backToAppProtocolService;

  public AppleLoginViewModel(
    IStepTransition stepTransition,
    string defaultNavigateBackStep,
    IBrivoViaService brivoVia,
    ILoginDataHandler loginDataHandler,
    ILogger logger,
    IPurchaseVerifier purchaseVerifier,
    IGA4Analytics ga4Analytics,
    string clickedBy,
    Func<ISingleSignStore> singleSignStoreFactory,
    Func<AppleAuthorization> authorizationFactory,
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
    this.authorizationFactory = authorizationFactory;
    this.backToAppProtocolService = backToAppProtocolService;
  }

  public override string Id => "AppleLogin";
  protected override LoginKind LoginType => LoginKind.apple;

  /// <summary>
  /// The page the loopback listener returns to the browser after Apple redirects back; its button
  /// opens the app's protocol URI to return to the app.
  /// </summary>
  protected override async Task<AutorizationResult> ReceiveCodeAsync(CancellationToken cancellationToken)
  {
    HttpServerResponseMessageTemplates template = new HttpServerResponseMessageTemplates()
    {
      ProviderName = "Apple",
      Title = "Apple",
      ReponseTemplate = LoginPageResponse.GetResponseTemplate(),
      SuccessHeading = "Apple",
      SuccessText = string.Empty,
      ErrorHeading = SharedStrings.ErrorOccuredTitle,
      ErrorText = SharedStrings.GenericLoginErrorResponseBody,
      ButtonText = SharedStrings.BackToAppButtonTitle,
      ButtonProtocolUri = backToAppProtocolService.GetProtocolUri()
    };

    return await authorizationFactory().ReceiveCodeAsync(new FormattedTemplateHttpServerResponseProvider(template), cancellationToken);
  }
}
