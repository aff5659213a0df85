using OfficeSuite.Calendar.Meetings.Teams.Authentication;
using OfficeSuite.Calendar.Meetings.Teams.Exceptions;
using System;
using System.Net.Http;
using OfficeSuite.Calendar.Meetings.Teams.Settings;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using QuareFen.Core.Contracts.Interfaces;

namespace OfficeSuite.Calendar.Meetings.Teams.Authentication
{
    /// <summary>
    /// Authentication wrapper around the architecture provided ADAL SSO Wrapper.
    /// </summary>
    /// <seealso cref="OfficeSuite.Calendar.Meetings.Teams.Authentication.AuthenticatorBase" />
    internal sealed class ActiveDirectoryAuthenticator : AuthenticatorBase
    {
        /// <summary>
        /// Only injected for GetUserObjectIdDerivedAsync; the other token requests use Guid.NewGuid
        /// directly, so mocking this does not fix their correlation ids.
        /// </summary>
        private readonly IActiveDirectoryAuthenticationService adalService;
        private readonly IGuidGenerator guidGenerator;
        private readonly string resourceUri;
        /// <summary>
        /// Starts empty, so the first non-empty hint always counts as a different user; compared
        /// case-insensitively against HomeUserUpn.
        /// </summary>
        private string currentUserUpn = string.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="ActiveDirectoryAuthenticator"/> class.
        /// </summary>
        /// <param name="adalService">The adal service.</param>
        /// <param name="appSettings">The application settings.</param>
        /// <param name="guidGenerator">The GUID generator.</param>
        /// <param name="logger">Instance of the logger class</param>
        /// <param name="audienceUrlType"> Audience Url for getting api calls.</param>
        /// <param name="enableFallback">A bool showing if we can fallback to the next provider.</param>
        public ActiveDirectoryAuthenticator(
            IActiveDirectoryAuthenticationService adalService,
            IAppSettings appSettings,
            IGuidGenerator guidGenerator,
            ILogger logger,
            AudienceUrlType audienceUrlType,
            bool enableFallback = true)
            : base(logger, appSettings, audienceUrlType, enableFallback)
        {
            this.adalService = adalService;
            this.guidGenerator = guidGenerator;
            // Read once here; AddAuthorizationInternal and GetUserObjectIdDerivedAsync use this
            // value rather than any resourceUri passed to the overloads.
            this.resourceUri = appSettings.AudienceUrl;
        }

        /// <summary>
        /// Method to add authorization header for access token to http request in client.
        /// </summary>
        /// <param name="client">HttpClient object.</param>
        /// <returns>
        /// A task representing the operation.
        /// </returns>
        protected override Task AddAuthorizationDerived(HttpClient client)
        {
            this.logger.LogDebug($"{nameof(ActiveDirectoryAuthenticator)}.{nameof(AddAuthorizationDerived)}: Entry");

            // Both values are read fresh on every call, so a change to HomeUserUpn in settings
            // takes effect on the next request.
            var adalVersion = this.appSettings.AdalVersion;
            var loginHint = this.appSettings.HomeUserUpn;
            // Must run before AddAuthorizationInternal so a stale context is dropped before
            // Initialize and the token fetch.
            this.ValidateAuthenticationContext(loginHint, adalVersion);

            this.AddAuthorizationInternal(client);

            this.logger.LogDebug($"{nameof(ActiveDirectoryAuthenticator)}.{nameof(AddAuthorizationDerived)}: Exit");
            return Task.CompletedTask;
        }


        /// <summary>
        /// Method to add authorization header for access token to http request in client.
        /// </summary>
        /// <param name="client">HttpClient object.</param>
        /// <param name="userObjectId">The user object identifier.</param>
        /// <param name="resourceUri">The home token/audience.</param>
        /// <returns>
        /// A task representing the operation.
        /// </returns>
        protected override Task AddAuthorizationDerived(HttpClient client, string userObjectId = "", string resourceUri = "")
        {
            // Both arguments are ignored; the token is always for the configured audience and the
            // configured user.
            return this.AddAuthorizationDerived(client);
        }

        // Validate if the authentication context should be invalidated.
        private void ValidateAuthenticationContext(string loginHint, string adalVersion)
        {
            // When the setting is off, the context is never invalidated and currentUserUpn stays
            // empty.
            if (this.appSettings.EnableAuthContextInvalidateOnSignOut)
            {
                if (!string.IsNullOrEmpty(loginHint))
                {
                    var isHintDifferent = string.Compare(loginHint, this.currentUserUpn, true) != 0;
                    if (isHintDifferent)
                    {
                        this.logger.LogInfo($"{nameof(ActiveDirectoryAuthenticator)}.{nameof(this.ValidateAuthenticationContext)}: Invalidating authenticationContext as context is requested for a different user");
                    }

                    // Invalidate auth context to switch between multiple users in case of "Cached Authority" issue.
                    this.adalService.InvalidateAuthContext();
                    // Updated even when unchanged; an empty hint never overwrites the last stored
                    // user.
                    this.currentUserUpn = loginHint;
                }
                else
                {
                    this.logger.LogWarn($"{nameof(ActiveDirectoryAuthenticator)}.{nameof(this.ValidateAuthenticationContext)}: The login hint is empty");
                }
            }
        }

        /// <summary>
        /// Unlike ValidateAuthenticationContext, this invalidates only when the user changes, so
        /// repeated calls for the same user keep the context.
        /// </summary>
        private void ValidateAuthenticationContextV2(string loginHint)
        {
            if (!this.appSettings.EnableAuthContextInvalidateOnSignOut)
            {
                return;
            }

            if (string.IsNullOrEmpty(loginHint))
            {
                this.logger.LogWarn($"{nameof(ActiveDirectoryAuthenticator)}.{nameof(this.ValidateAuthenticationContextV2)}: The login hint is empty (v2).");
                return;
            }

            var isHintDifferent = string.Compare(loginHint, this.currentUserUpn, true) != 0;

            // Invalidate auth context to switch between multiple users in case of "Cached Authority" issue.
            if (isHintDifferent)
            {
                this.logger.LogInfo($"{nameof(ActiveDirectoryAuthenticator)}.{nameof(this.ValidateAuthenticationContextV2)}: " +
                    $"{nameof(this.ValidateAuthenticationContextV2)}: Invalidating authenticationContext as context is requested for a different user.");
                // Invalidate must come before the next Initialize, which
                // ProvideSyncAuthValidationV2 calls right after this.
                this.adalService.InvalidateAuthContext();
                this.currentUserUpn = loginHint;
            }
        }

        /// <summary>
        /// Initializes the ADAL SSO Wrapper.
        /// </summary>
        private void Initialize()
        {
            this.logger.LogDebug($"{nameof(ActiveDirectoryAuthenticator)}.{nameof(this.Initialize)}: Entry");

            // With WAM on, the Adal2 settings are not read at all; with it off, all four are
            // passed on each call.
            if (this.appSettings.IsWamEnabled)
            {
                this.logger.LogInfo($"{nameof(ActiveDirectoryAuthenticator)}.{nameof(this.Initialize)}: Initializing using WAM secret credentials");
                this.adalService.Initialize();
            }
            else
            {
                this.logger.LogInfo($"{nameof(ActiveDirectoryAuthenticator)}.{nameof(this.Initialize)}: Initializing using config credentials");
                this.adalService.Initialize(
                   this.appSettings.Adal2Authority,
                   this.appSettings.Adal2ClientID,
                   this.appSettings.Adal2RedirectUri,
                   this.appSettings.HomeUserUpn);
            }

            this.logger.LogDebug($"{nameof(ActiveDirectoryAuthenticator)}.{nameof(this.Initialize)}: Exit");
        }

        /// <summary>
        /// Adds the authentication.
        /// </summary>
        private void AddAuthorizationInternal(HttpClient client)
        {
            this.logger.LogDebug($"{nameof(ActiveDirectoryAuthenticator)}.{nameof(this.AddAuthorizationInternal)}: Entry");

            this.logger.LogInfo($"{nameof(ActiveDirectoryAuthenticator)}.{nameof(this.AddAuthorizationInternal)}: Initializing ADAL SSO Wrapper if not already.");
            //
            // Initialize the ADAL provider if not already. We cannot initialize during construction as it ADAL provider seems to take such
            // a request. Also by doing this inside an app service, we attempt a lazy init only first time when it is required.
            //
            this.Initialize();

            // A new id per request, written to both log lines so the request and reply can be
            // matched in the logs.
            var adalCoorelationID = Guid.NewGuid();
            this.logger.LogInfo($"{nameof(ActiveDirectoryAuthenticator)}.{nameof(this.AddAuthorizationInternal)}: About to get access token for resource, {ResourceUri}, with adalCoorelationID: {adalCoorelationID}");
            var adalAccessToken = this.adalService.GetAccessToken(
                 this.resourceUri,
                 adalCoorelationID);
            this.logger.LogInfo($"{nameof(ActiveDirectoryAuthenticator)}.{nameof(this.AddAuthorizationInternal)}: Received access token for resource, {ResourceUri}, with adalCoorelationID: {adalCoorelationID}");

            // set the header...
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(bearerHeader, adalAccessToken);
            this.logger.LogDebug($"{nameof(ActiveDirectoryAuthenticator)}.{nameof(this.AddAuthorizationInternal)}: Exit");
        }

        /// <summary>
        /// Pre request/response check if login hint is new or an invalidation of context is required based on ConfigSettings.
        /// </summary>
        /// <param name="userObjectId">The User object identifier.</param>
        /// <param name="resourceUri">Users home tenancy.</param>
        protected override Task ProvideSyncAuthValidationDerived(string userObjectId = "", string resourceUri = "")
        {
            var loginHint = this.appSettings.HomeUserUpn;
            var adalVersion = this.appSettings.AdalVersion;
            // Validation comes before Initialize so an invalidated context is rebuilt for the new
            // user.
            this.ValidateAuthenticationContext(loginHint, adalVersion);
            this.Initialize();
            return Task.CompletedTask;
        }

        private void ProvideSyncAuthValidationV2()
        {
            var loginHint = this.appSettings.HomeUserUpn;
            this.ValidateAuthenticationContextV2(loginHint);
            this.Initialize();
        }

        /// <summary>
        /// Get's and access token using the ADAL SSO wrapper.
        /// </summary>
        /// <param name="oid">Resource owner oid.</param>
        /// <param name="resourceUri">Users home tenancy.</param>
        protected override Task<string> GetAccessTokenDerived(string oid, string resourceUri)
        {
            // Unlike AddAuthorizationInternal, oid is ignored and the caller's resourceUri, not
            // the configured one, sets the token audience.
            this.Initialize();

            var adalCoorelationID = Guid.NewGuid();
            return Task.FromResult(this.adalService.GetAccessToken(resourceUri, adalCoorelationID));
        }

        protected override Task<string> GetUserObjectIdDerivedAsync()
        {
            this.logger.LogDebug($"{nameof(ActiveDirectoryAuthenticator)}.{nameof(this.GetUserObjectIdDerivedAsync)}: Entry");
            Guid adalCoorelationID;
            string userOid;
            try
            {
                // Uses the V2 check, so the context is dropped only when the user changes, then
                // initializes.
                this.ProvideSyncAuthValidationV2();
                adalCoorelationID = this.guidGenerator.GenerateNewGuid();
                // The returned token is thrown away; the call is made so that an id token exists
                // for GetIdTokenValue to read.
                this.adalService.GetAccessToken(this.resourceUri, adalCoorelationID);
                userOid = this.adalService.GetIdTokenValue("oid");
                // Whitespace-only oids are rejected too and surface as EmptyUserOid.
                if (string.IsNullOrWhiteSpace(userOid))
                {
                    this.logger.LogError($"{nameof(ActiveDirectoryAuthenticator)}.{nameof(this.GetUserObjectIdDerivedAsync)}: userOid is empty.");
                    throw new OperationFailureException(OperationFailureException.FailureReason.EmptyUserOid, "userOid is empty.");
                }

                return Task.FromResult(userOid);
            }
            catch (AdalException ade)
            {
                this.logger.LogError($"{nameof(ActiveDirectoryAuthenticator)}.{nameof(this.GetUserObjectIdDerivedAsync)}: Failed to read user " +
                    $"OID using AdalAuthenticator.", ade);
                throw;
            }
            catch (OperationFailureException ofe)
            {
                this.logger.LogWarn($"{nameof(ActiveDirectoryAuthenticator)}.{nameof(this.GetUserObjectIdDerivedAsync)}: Failed to read user " +
                   $"OID using AdalAuthenticator.");
                this.logger.LogError(ofe);
                throw;
            }
            catch (Exception ex)
            {
                this.logger.LogError($"{nameof(ActiveDirectoryAuthenticator)}.{nameof(this.GetUserObjectIdDerivedAsync)}: Failed to read user " +
                   $"OID using AdalAuthenticator.", ex);
                throw;
            }
            finally
            {
                this.logger.LogDebug($"{nameof(ActiveDirectoryAuthenticator)}.{nameof(this.GetUserObjectIdDerivedAsync)}: Exit");
            }
        }
    }
}
