/*
 * Hands out an OAuth access token kept in the account settings, renewing it first when it is near
 * or past its stored expiry. GetValueAsync reads the expiry pair and checks it with
 * IsTokenExpiredInternal. If the check fails, it runs RefreshAccessToken on a worker thread, which
 * asks the OAuth service for a new token and writes the token, both expiry values and possibly a
 * new refresh token back to settings. A one-slot semaphore lets only one caller check and refresh
 * at a time, so callers that arrive during a refresh wait and then read the token it stored.
 */
using OfficeSuite.Framework;
using OfficeSuite.OAuth2;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Organizer.Core.Services
{
    public class AccessTokenSource : IAccessToken, IDisposable
    {
        /// <summary>
        /// One slot, so at most one GetValueAsync runs its check-and-refresh at once; Dispose
        /// disposes it.
        /// </summary>
        private readonly SemaphoreSlim semaphore = new(1);
        private readonly IAccountSettingsService accountSettingsService;
        private readonly IOAuthService oAuthService;
        private readonly ILogger logger;
        private bool disposedValue;

        public AccessTokenSource(IAccountSettingsService accountSettingsService, IOAuthService oAuthService, ILogger logger)
        {
            this.accountSettingsService = accountSettingsService;
            this.oAuthService = oAuthService;
            this.logger = logger;
        }

        /// <summary>
        /// Returns whether the OAuth service gave a response; on null nothing is written and the
        /// old settings stay. TokenExpires is stored as an absolute UTC time and
        /// TokenExpiresInSeconds as the lifetime, the pair IsTokenExpiredInternal compares. The
        /// refresh token is rewritten only when the server sends a non-empty one that differs from
        /// the current one, so a response without one keeps the stored refresh token.
        /// </summary>
        private bool RefreshAccessToken(string refreshToken)
        {
            var serverProviderType = accountSettingsService.GetValue(AccountSettingsDefinitions.ServerProviderType);
            var response = oAuthService.RefreshAccessToken(serverProviderType, refreshToken);

            if (response != null)
            {
                var tokenExpiresInSeconds = DateTime.UtcNow.AddSeconds(response.ExpiresIn);
                accountSettingsService.SetValue(AccountSettingsDefinitions.TokenExpires, tokenExpiresInSeconds);
                accountSettingsService.SetValue(AccountSettingsDefinitions.TokenExpiresInSeconds, response.ExpiresIn);
                accountSettingsService.SetValue(AccountSettingsDefinitions.AccessToken, response.Token);
                logger.LogDebug("OAuthAccessTokenProvider.RefreshAccessToken - new AccessToken saved to database.");

                if (!string.IsNullOrEmpty(response.RefreshToken) &&
                    response.RefreshToken != refreshToken)
                {
                    accountSettingsService.SetValue(AccountSettingsDefinitions.RefreshToken, response.RefreshToken);
                    logger.LogDebug("OAuthAccessTokenProvider.RefreshAccessToken - new RefreshToken saved to database.");
                }
            }

            return response != null;
        }

        /// <summary>
        /// Example: a 3600 s token saved at 10:00 expires at 11:00. At 10:30 it is valid, because
        /// 11:00 is after 10:31 and before 11:30. At 10:59:30 it counts as expired, because 11:00
        /// falls within the next 60 s. A stored expiry of 13:00 checked at 10:30 is at or after
        /// 11:30, so it also forces a refresh.
        /// </summary>
        private bool IsTokenExpiredInternal(DateTime tokenExpiresUtc, int tokenExpiresInSeconds)
        {
            var now = DateTime.UtcNow;

            // consider token to be expired if soon (in 60 seconds) it will expire or
            // the token expire time is wrong (it is too far in the future).
            return tokenExpiresUtc <= now.AddSeconds(60) || tokenExpiresUtc >= now.AddSeconds(tokenExpiresInSeconds);
        }

        public async Task<string> GetValueAsync(CancellationToken cancellationToken = default)
        {
            await semaphore.WaitAsync(cancellationToken).ConfigureAwait(false);
            try
            {
                // Converted to UTC so the comparison with DateTime.UtcNow in
                // IsTokenExpiredInternal uses one time base.
                var tokenExpiresUtc = accountSettingsService.GetValue(AccountSettingsDefinitions.TokenExpires).ToUniversalTime();
                var tokenExpiresInSeconds = accountSettingsService.GetValue(AccountSettingsDefinitions.TokenExpiresInSeconds);

                if (IsTokenExpiredInternal(tokenExpiresUtc, tokenExpiresInSeconds))
                {
                    var refreshToken = accountSettingsService.GetValue(AccountSettingsDefinitions.RefreshToken);

                    // The synchronous refresh runs on the thread pool while the semaphore is still
                    // held. Its bool result is not checked, so after a failed refresh the token
                    // already in settings is returned. The cancellation token only stops the work
                    // if it has not started yet.
                    await Task.Run(() => RefreshAccessToken(refreshToken), cancellationToken).ConfigureAwait(false);
                }

                return accountSettingsService.GetValue(AccountSettingsDefinitions.AccessToken);
            }
            finally
            {
                // Released in finally so an exception or cancellation during a refresh does not
                // leave later callers waiting on the semaphore.
                semaphore.Release();
            }
        }

        /// <summary>
        /// disposedValue keeps the semaphore from being disposed twice; the explicit Dispose and
        /// the finalizer path both dispose it.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                semaphore.Dispose();
                disposedValue = true;
            }
        }

        ~AccessTokenSource()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
