/*
 * Attaches bearer tokens from a natively loaded OneAuth library to outgoing HTTP calls. Static
 * members hold one process-wide started flag. OneAuthStartup loads OneAuth.dll and starts the
 * library, setting the flag only on a zero result, and OneAuthShutdown clears it. Every token
 * request goes through TryGetAccessTokenWrapper, which returns an empty string until startup has
 * succeeded, so startup must come before any instance call. Instance overrides choose the account,
 * request a token under a fresh correlation id, and then set the Authorization header, return the
 * token, or read the library's last error.
 */
namespace OfficeSuite.Calendar.Meetings.Teams.Authentication
{
    using OfficeSuite.Calendar.Meetings.Teams.Exceptions;
    using OfficeSuite.Calendar.Meetings.Teams.Settings;
    using System;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Threading.Tasks;
    using OfficeSuite.Calendar.Meetings.Teams.Utils;
    using QuareFen.Core.Contracts.Interfaces;

    internal class OneAuthAuthenticator : AuthenticatorBase
    {
        /// <summary>
        /// Read once from settings at construction and never changed. It is the account used for
        /// default header authorization, for token requests with no user oid, and as the reported
        /// user object id.
        /// </summary>
        private readonly string oneAuthAccountId;

        public OneAuthAuthenticator(
            ILogger logger,
            IAppSettings appSettings,
            AudienceUrlType resourceUri,
            bool enableFallback = true)
            : base(logger, appSettings, resourceUri, enableFallback)
        {
            oneAuthAccountId = appSettings.OneAuthAccountId;
        }

        /// <summary>
        /// Gets a value indicating whether oneauth has been started.
        /// </summary>
        public static bool HasOneAuthStarted { get; private set; } = false;

        public static void OneAuthStartup(IAppSettings appSettings, ILogger logger)
        {
            try
            {
                // When the feature setting is off, the library is never loaded. Once the flag is
                // true, later calls do nothing, so repeated startup calls are harmless.
                if (appSettings.EnableOneAuthRequestAuthenticator && !HasOneAuthStarted)
                {
                    int oaresult = StartupWrapper(logger, appSettings.TeamsVersion, appSettings.Language.ToString(), appSettings.LoggingLevel.ToString(), appSettings.EnableOneAuthVerboseLogging,
                        appSettings.EnableOneAuthPiiLogging, appSettings.EnableDiscoverAccountsOnStartup);
                    // Only zero counts as success. Any other value, including the 1 that
                    // StartupWrapper returns when the DLL fails to load, leaves the flag false, so
                    // later token requests yield empty strings.
                    if (oaresult == 0)
                    {
                        HasOneAuthStarted = true;
                        logger.LogInfo("OneAuthAuthenticator.OneAuthStartup: Successfully started OneAuth");
                    }
                }
            }
            catch (Exception e)
            {
                // A failed startup is logged and not rethrown, and the flag stays false.
                logger.LogError($"OneAuthAuthenticator.OneAuthStartup: Error in starting oneauth", e);
                // no other option but to swallow the exception.
            }
        }

        public static string TryGetAccessTokenWrapper(string account, string target, string correlationId, bool enableDiscoverAccountOnReadAccountById)
        {
            // An empty string, not null, marks "no token" here, and callers check it with
            // IsNullOrEmpty.
            return HasOneAuthStarted
                ? OneAuthUtils.TryGetAccessToken(account, target, correlationId, enableDiscoverAccountOnReadAccountById)
                : string.Empty;
        }

        public static int StartupWrapper(ILogger logger, string appVersion, string language, string loggingLevel,
            bool isOneAuthVerboseLoggingEnabled, bool isEnableOneAuthPiiLogging, bool enableDiscoverAccountsOnStartup)
        {
            try
            {
                ITeamsLibraryLoader libLoader = new TeamsLibraryLoader(logger);
                // The native DLL has to be loaded before OneAuthUtils.Startup calls into it. A
                // load failure or exception returns 1 without calling Startup.
                if (!libLoader.TryLoadLibrary("OneAuth.dll"))
                {
                    logger.LogError("OneAuthAuthenticator.StartupWrapper: Failed to load OneAuth.dll");
                    return 1;
                }
            }
            catch (Exception ex)
            {
                logger.LogInfo(ex);
                return 1;
            }

            return OneAuthUtils.Startup(appVersion, language, loggingLevel, isOneAuthVerboseLoggingEnabled, isEnableOneAuthPiiLogging, enableDiscoverAccountsOnStartup);
        }

        public static void OneAuthShutdown(ILogger logger)
        {
            try
            {
                if (HasOneAuthStarted)
                {
                    OneAuthUtils.Shutdown();
                }

                // The flag is reset even when startup never succeeded. If Shutdown throws, this
                // line is skipped and the flag stays true.
                HasOneAuthStarted = false;
            }
            catch (Exception e)
            {
                logger.LogError($"OneAuthAuthenticator.OneAuthShutdown: Error in shutting down oneauth.", e);

                // swallowing exception as no other options.
            }
        }

        protected override Task AddAuthorizationDerived(HttpClient client)
        {
            logger.LogDebug($"OneAuthAuthenticator.AddAuthorizationDerived: Entry");

            // Uses the configured account id and maps the resource enum given to the constructor
            // to its audience URL.
            return this.AddAuthorizationDerived(client, oneAuthAccountId, AudienceUrls[this.ResourceUri]);
        }

        protected override Task AddAuthorizationDerived(HttpClient client, string userObjectId, string resourceUri)
        {
            logger.LogDebug($"OneAuthAuthenticator.AddAuthorizationDerived: Entry");

            var userOid = userObjectId;
            var resource = resourceUri;
            // Each token request gets a new correlation id, so no two calls share one.
            var correlationId = Guid.NewGuid();
            string token = TryGetAccessTokenWrapper(userOid, resource, correlationId.ToString(), appSettings.EnableDiscoverAccountOnReadAccountById);
            if (!string.IsNullOrEmpty(token))
            {
                // The header is set on the client's defaults, so it applies to every later request
                // from that client until it is replaced.
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(bearerHeader, token);
                return Task.CompletedTask;
            }

            var oneAuthError = OneAuthUtils.GetLastOneAuthError();
            logger.LogError($"{nameof(OneAuthAuthenticator)}.{nameof(AddAuthorizationDerived)}: error in getting authtoken from oneAuth: {oneAuthError}");
            // An empty token becomes an OAuthException carrying the library's last error text, so
            // callers cannot send an unauthenticated request without noticing.
            throw new OAuthException(oneAuthError);
        }

        protected override Task ProvideSyncAuthValidationDerived(string userObjectId, string resourceUri)
        {
            // Validation fetches a token into a throwaway HttpClient. Success means no exception
            // was thrown. Failure throws OAuthException.
            return this.AddAuthorizationDerived(new HttpClient(), userObjectId, resourceUri);
        }

        protected override Task<string> GetAccessTokenDerived(string userOid, string resourceUri)
        {
            // A null or "" userOid falls back to the configured account id, while any other value
            // is used as given.
            var account = string.IsNullOrEmpty(userOid) ? oneAuthAccountId : userOid;

            logger.LogInfo($"{nameof(OneAuthAuthenticator)}.{nameof(GetAccessTokenDerived)}: Trying to get access token for {account}");

            var retValue = TryGetAccessTokenWrapper(account, resourceUri, Guid.NewGuid().ToString(), appSettings.EnableDiscoverAccountOnReadAccountById);
            // Unlike the header path, a failure here is only logged, and the empty string is still
            // returned to the caller.
            if (string.IsNullOrEmpty(retValue))
            {
                var oneAuthError = OneAuthUtils.GetLastOneAuthError();
                logger.LogError($"{nameof(OneAuthAuthenticator)}.{nameof(GetAccessTokenDerived)}: error in getting authtoken from oneAuth: {oneAuthError}");
            }
            return Task.FromResult(retValue);
        }

        protected override Task<string> GetUserObjectIdDerivedAsync()
        {
            return Task.FromResult(oneAuthAccountId);
        }

        public static string GetFallbackAccessToken(ILogger logger, IAppSettings appSettings, string audienceUri)
        {
            logger.LogInfo($"{nameof(OneAuthAuthenticator)}.{nameof(GetFallbackAccessToken)}: Attempting to get fallback authToken");

            // Returns null when either setting is off. This is distinct from the empty string
            // returned when fallback is enabled but no token was obtained.
            if (!appSettings.EnableFallbackOneAuthRequestAuthenticator || !appSettings.EnableOneAuthRequestAuthenticator)
            {
                return null;
            }

            string token = string.Empty;
            // With no TeamsUserOID, or before startup, the method returns an empty string without
            // asking the library.
            if (!string.IsNullOrEmpty(appSettings.TeamsUserOID) && HasOneAuthStarted)
            {
                token = TryGetAccessTokenWrapper(appSettings.TeamsUserOID, audienceUri, Guid.NewGuid().ToString(), appSettings.EnableDiscoverAccountOnReadAccountById);

                if (string.IsNullOrEmpty(token))
                {
                    var oneAuthError = OneAuthUtils.GetLastOneAuthError();
                    logger.LogError($"{nameof(OneAuthAuthenticator)}.{nameof(GetFallbackAccessToken)}: error in getting authtoken from oneAuth: {oneAuthError}");
                }
            }

            return token;
        }
    }
}
