using System;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Localization.Resources;
using OfficeSuite.OAuth2;
using OfficeSuite.Organizer.Common.Enums;
using QuareFen.Wpf.InteractionRequest;

namespace OfficeSuite.Organizer.App.ViewModels
{
    /// <summary>
    /// The sign-in that the change-login command runs (no part held this half of the class).
    /// </summary>
    public partial class ChangeGmailLoginViewModel
    {
        /// <summary>
        /// Signs the account in again on its provider's page, with its address as the hint. Only the account's own
        /// address is taken: another one is refused with a notice and the dialog stays open. The result goes to
        /// OnAuthenticatedOverride when the caller set one, else to the account's stored sign-in; then the dialog
        /// closes as done. A cancelled or failed sign-in leaves the dialog open.
        /// </summary>
        private async Task Authenticate()
        {
            cancellationTokenSource = new CancellationTokenSource();
            ServerProviderType providerType = ProviderTypeOverride ?? ServerProviderType;

            OAuthResult result = await oauthService.SendAuthenticateRequest(providerType,
                QuareFen.Localization.Resources.SharedStrings.GoogleLoginSuccessResponseBody,
                QuareFen.Localization.Resources.SharedStrings.GenericLoginErrorResponseBody,
                AccountName, cancellationTokenSource.Token);
            if (result is not { Token.Length: > 0 })
            {
                return;
            }

            AuthUserData userData = await oauthService.GetAuthPersonalData(providerType, result.IdToken, result.Token);
            if (!string.Equals(userData?.EmailAddress, AccountName, StringComparison.OrdinalIgnoreCase))
            {
                await NotificationDialogInteraction.RaiseAsync(new Notification(
                    OfficeStrings.OSM_CannotAuthenticateToServerCaption,
                    OfficeStrings.OSM_Wizard_Errors_OAuth_AuthorizationError));
                return;
            }

            if (OnAuthenticatedOverride != null)
            {
                await OnAuthenticatedOverride(result);
            }
            else
            {
                mailAccount.UpdateOAuthCredentials(Username, result);
            }

            DialogResult = true;
            await CloseInteraction.RaiseAsync();
        }
    }
}
