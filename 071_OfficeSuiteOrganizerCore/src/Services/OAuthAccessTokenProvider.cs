/*
 * Hands out the OAuth access token kept in account settings and refreshes it through the OAuth
 * service when it is near or past expiry. GetAccessToken holds a private lock while the internal
 * path checks for a refresh token, tests expiry, refreshes if needed and then reads the access
 * token back from settings. A refresh writes the expiry time, the lifetime in seconds and the new
 * access token, plus the refresh token when the server returns a different one. With no stored
 * refresh token the result is an empty string.
 */
using System;
using OfficeSuite.Framework;
using OfficeSuite.OAuth2;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Common.Enums;

namespace OfficeSuite.Organizer.Core.Services
{
    public class OAuthAccessTokenProvider : IOAuthAccessTokenProvider
    {
        private readonly IAccountSettingsService accountSettingsService;
        private readonly IOAuthService oAuthService;
        private readonly ILogger logger;
        /// <summary>
        /// Held only by GetAccessToken, so two callers going through it cannot run the check and
        /// refresh sequence at the same time.
        /// </summary>
        private readonly object synclock = new object();

        public OAuthAccessTokenProvider(IAccountSettingsService accountSettingsService, IOAuthService oAuthService, ILogger logger)
        {
            this.accountSettingsService = accountSettingsService;
            this.oAuthService = oAuthService;
            this.logger = logger;
        }

        private void RefreshAccessToken()
        {
            var refreshToken = accountSettingsService.GetValue<string>(AccountSettingsDefinitions.RefreshToken);
            var serverType = accountSettingsService.GetValue<ServerProviderType>(AccountSettingsDefinitions.ServerProviderType);

            // A null result leaves every stored value as it was, and the caller then reads the old
            // access token.
            var result = oAuthService.RefreshAccessToken(serverType, refreshToken);

            if (result != null)
            {
                // Expiry is local UTC now plus the lifetime: ExpiresIn 3600 at 12:00:00 UTC stores
                // 13:00:00.
                var tokenExpiresUTC = DateTime.UtcNow.AddSeconds(result.ExpiresIn);
                accountSettingsService.SetValue(AccountSettingsDefinitions.TokenExpires, tokenExpiresUTC);
                accountSettingsService.SetValue(AccountSettingsDefinitions.TokenExpiresInSeconds, result.ExpiresIn);
                accountSettingsService.SetValue(AccountSettingsDefinitions.AccessToken, result.Token);

                logger.Log(LogType.Info, $"OAuthAccessTokenProvider.RefreshAccessToken - new AccessToken saved to database.");

                // The refresh token is overwritten only when the server sends a non-empty,
                // different one; otherwise the stored one is kept for the next refresh.
                if (!string.IsNullOrEmpty(result.RefreshToken) && result.RefreshToken != refreshToken)
                {
                    accountSettingsService.SetValue(AccountSettingsDefinitions.RefreshToken, result.RefreshToken);

                    logger.Log(LogType.Info, $"OAuthAccessTokenProvider.RefreshAccessToken - new RefreshToken saved to database.");
                }
            }
        }

        private bool TokenExpired
        {
            get
            {
                // ToUniversalTime leaves a Utc-kind value unchanged and converts a Local or
                // Unspecified one as local time.
                var tokenExpiresUTC = accountSettingsService.GetValue<DateTime>(AccountSettingsDefinitions.TokenExpires).ToUniversalTime();
                var tokenExpiresInSeconds = accountSettingsService.GetValue<int>(AccountSettingsDefinitions.TokenExpiresInSeconds);
                var utcNow = DateTime.UtcNow;

                // With a lifetime of 3600 and now at 12:10, an expiry of 12:10:50 counts as
                // expired because it is within 60 seconds, and 13:00 is valid. An expiry of 13:20
                // is past now plus the full lifetime, so it also counts as expired. When the
                // stored lifetime is 0, every expiry time meets one of the two tests, so the token
                // is always treated as expired.
                return (tokenExpiresUTC <= utcNow.AddSeconds(60) || // - expire in 60 seconds or less
                        tokenExpiresUTC >= utcNow.AddSeconds(tokenExpiresInSeconds)); // - adjustment to for time correction of provider (e.g. Exchange)
            }
        }

        public string GetAccessToken()
        {
            var token = string.Empty;

            lock (synclock)
            {
                token = GetAccessTokenInternal();
            }

            return token;
        }

        public string GetAccessTokenInternal()
        {
            var result = string.Empty;

            var refresh = accountSettingsService.GetValue<string>(AccountSettingsDefinitions.RefreshToken);
            // Without a refresh token, expiry is not checked and an empty string is returned.
            if (!string.IsNullOrEmpty(refresh))
            {
                if (TokenExpired)
                {
                    RefreshAccessToken();
                }

                // The token is read after any refresh, so it is the newly saved one when the
                // refresh succeeded.
                result = accountSettingsService.GetValue<string>(AccountSettingsDefinitions.AccessToken);
            }

            return result;
        }
    }
}
