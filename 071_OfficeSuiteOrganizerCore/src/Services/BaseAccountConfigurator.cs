/*
 * Writes a new account's display name and, for OAuth sign-ins, the provider type, tokens and
 * expiry into the account settings.
 */
using OfficeSuite.OAuth2;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using System;

namespace OfficeSuite.Organizer.Core.Services
{
    public class BaseAccountConfigurator
    {
        protected readonly IAccountSettingsService accountSettingsService;

        public BaseAccountConfigurator(IAccountSettingsService accountSettingsService)
        {
            this.accountSettingsService = accountSettingsService;
        }

        /// <summary>
        /// Always returns true. A null display name is stored as an empty string. With a null
        /// oauthResult only the display name is written, so any OAuth values already stored stay as
        /// they were. TokenExpires is set to the current UTC time plus ExpiresIn, and
        /// TokenExpiresInSeconds to ExpiresIn: the same pair AccessTokenSource reads to decide when
        /// to refresh.
        /// </summary>
        public bool Configure(string displayName, OAuthResult oauthResult)
        {
            accountSettingsService.SetValue(AccountSettingsDefinitions.DisplayName, displayName ?? string.Empty);

            if (oauthResult != null)
            {
                accountSettingsService.SetValue(AccountSettingsDefinitions.ServerProviderType, oauthResult.ServerProviderType);
                accountSettingsService.SetValue(AccountSettingsDefinitions.IsOAuth, true);
                accountSettingsService.SetValue(AccountSettingsDefinitions.AccessToken, oauthResult.Token);
                accountSettingsService.SetValue(AccountSettingsDefinitions.RefreshToken, oauthResult.RefreshToken);
                accountSettingsService.SetValue(AccountSettingsDefinitions.TokenExpires, DateTime.UtcNow.AddSeconds(oauthResult.ExpiresIn));
                accountSettingsService.SetValue(AccountSettingsDefinitions.TokenExpiresInSeconds, oauthResult.ExpiresIn);
            }

            return true;
        }
    }
}
