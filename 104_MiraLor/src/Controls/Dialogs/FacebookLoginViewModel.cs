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
using QuareFen.Authorization.FacebookApi;
using QuareFen.Authorization.Data;
using QuareFen.Authorization.Responses;
using QuareFen.BrivoVia;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Localization.Resources;

namespace MiraLor.Controls.Dialogs;

/// <summary>
/// Facebook variant of the web login; the received code goes through the shared base sign-in flow.
/// </summary>
public class FacebookLoginViewModel : WebLoginViewModel
{
  private readonly Func<FacebookAuthorization> authorizationFactory;
  private readonly IReturnToApp backToAppProtocolService;

  public FacebookLoginViewModel(
    IStepTransition stepTransition,
    string defaultNavigateBackStep,
    IBrivoViaService brivoVia,
    ILoginDataHandler loginDataHandler,
    ILogger logger,
    IPurchaseVerifier purchaseVerifier,
    IGA4Analytics ga4Analytics,
    string clickedBy,
    Func<ISingleSignStore> singleSignStoreFactory,
    Func<FacebookAuthorization> authorizationFactory,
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

  public override string Id => "FacebookLogin";
  protected override LoginKind LoginType => LoginKind.facebook;

  /// <summary>
  /// The page the loopback listener returns to the browser after Facebook redirects back; its button
  /// opens the app's protocol URI to return to the app.
  /// </summary>
  protected override async Task<AutorizationResult> ReceiveCodeAsync(CancellationToken cancellationToken)
  {
    HttpServerResponseMessageTemplates template = new HttpServerResponseMessageTemplates()
    {
      ProviderName = "Facebook",
      Title = "Facebook",
      ReponseTemplate = LoginPageResponse.GetResponseTemplate(),
      SuccessHeading = "Facebook",
      SuccessText = string.Empty,
      ErrorHeading = SharedStrings.ErrorOccuredTitle,
      ErrorText = SharedStrings.GenericLoginErrorResponseBody,
      ButtonText = SharedStrings.BackToAppButtonTitle,
      ButtonProtocolUri = backToAppProtocolService.GetProtocolUri()
    };

    return await authorizationFactory().ReceiveCodeAsync(new FormattedTemplateHttpServerResponseProvider(template), cancellationToken);
  }
}
