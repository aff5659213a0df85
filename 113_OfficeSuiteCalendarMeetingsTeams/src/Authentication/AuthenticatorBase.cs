/*
 * Wraps each derived-class authentication step in one shared error policy. Every public method
 * calls its abstract counterpart and logs any exception. When EnableFallback allows it, the method
 * then asks OneAuthAuthenticator for a fallback access token. A null or empty fallback rethrows
 * the original exception; otherwise the token is applied as a bearer header, returned, or simply
 * lets the call succeed. The user object id lookup instead falls back to a configured id.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using QuareFen.Core.Contracts.Interfaces;

using Settings = OfficeSuite.Calendar.Meetings.Teams.Settings;


namespace OfficeSuite.Calendar.Meetings.Teams.Authentication
{

    internal abstract class AuthenticatorBase : IAuthenticator
    {
        public const string TeamsHive = "Software\\Microsoft\\Office\\Teams";
        protected const string bearerHeader = "Bearer";
        protected readonly ILogger logger;
        protected readonly Settings.IAppSettings appSettings;
        /// <summary>
        /// Filled once in the constructor with three entries. Only the parameterless
        /// AddAuthorization overload reads it, keyed by ResourceUri.
        /// </summary>
        protected readonly IReadOnlyDictionary<AudienceUrlType, string> AudienceUrls;

        #region Abstract

        /// <summary>
        /// Implementations attach authorization to client; the public wrapper decides what happens
        /// if this throws.
        /// </summary>
        protected abstract Task AddAuthorizationDerived(HttpClient client);

        protected abstract Task AddAuthorizationDerived(HttpClient client, string userObjectId, string resourceUri);

        protected abstract Task ProvideSyncAuthValidationDerived(string oid, string resourceUri);

        /// <param name="oid">UserObjectId</param>
        protected abstract Task<string> GetAccessTokenDerived(string oid, string resourceUri);

        protected abstract Task<string> GetUserObjectIdDerivedAsync();

        #endregion

        #region Fields

        protected string userUpn = string.Empty;

        #endregion

        #region Properties

        /// <summary>
        /// When false, exceptions from the derived calls are rethrown unchanged, except in
        /// GetUserObjectIdAsync.
        /// </summary>
        protected bool EnableFallback { get; }

        /// <summary>
        /// Chooses which AudienceUrls entry the parameterless AddAuthorization overload passes to
        /// the fallback.
        /// </summary>
        protected AudienceUrlType ResourceUri { get; }

        #endregion


        #region Constructors

        /// <summary>
        /// The map stores the settings strings read at this moment, so later changes to those
        /// settings properties do not reach AudienceUrls.
        /// </summary>
        public AuthenticatorBase(ILogger logger, Settings.IAppSettings appSettings, AudienceUrlType resourceUri, bool enableFallback = true)
        {
            this.logger = logger;
            this.appSettings = appSettings;
            EnableFallback = enableFallback;
            ResourceUri = resourceUri;
            AudienceUrls = new Dictionary<AudienceUrlType, string>()
            {
                [AudienceUrlType.SchedulerService] = appSettings.AudienceUrl,
                [AudienceUrlType.MiddleTier] = appSettings.MiddleTierAltAudienceUrl,
                [AudienceUrlType.ArtifactsService] = appSettings.ArtifactsAudienceId,
            };
        }

        #endregion

        #region Public Methods

        public virtual async Task AddAuthorization(HttpClient client)
        {
            try
            {
                await AddAuthorizationDerived(client);
            }
            catch (Exception ex)
            {
                logger.LogError(ex);
                // A bare throw rethrows the original exception with its stack trace, so callers
                // see the derived failure rather than a new one.
                if (EnableFallback == false) throw;
                logger.LogInfo("AuthenticatorBase.AddAuthorization: Falling back");
                // If ResourceUri is not one of the three mapped keys, the indexer throws
                // KeyNotFoundException inside the catch, and that replaces the original exception.
                var fallbackValue = OneAuthAuthenticator.GetFallbackAccessToken(logger, appSettings, AudienceUrls[ResourceUri]);
                if (string.IsNullOrEmpty(fallbackValue)) throw;
                // This sets the client's default header, so the fallback token goes on every later
                // request from this client and replaces any earlier Authorization value.
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(bearerHeader, fallbackValue);
            }
        }


        public virtual async Task AddAuthorization(HttpClient client, Settings.IUserAccountData teamsUserData, string resourceUri)
        {
            try
            {
                // teamsUserData.Id is passed down as the user object id. The caller's resourceUri
                // serves both the derived call and the fallback, so AudienceUrls is not consulted
                // here.
                await AddAuthorizationDerived(client, teamsUserData.Id, resourceUri);
            }
            catch (Exception ex)
            {
                logger.LogError(ex);
                if (EnableFallback == false) throw;
                logger.LogInfo("AuthenticatorBase.AddAuthorization: Falling back using custom resourceUri");
                var fallbackValue = OneAuthAuthenticator.GetFallbackAccessToken(logger, appSettings, resourceUri);
                if (string.IsNullOrEmpty(fallbackValue)) throw;
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(bearerHeader, fallbackValue);
            }


        }

        public virtual async Task ProvideSyncAuthValidation(Settings.IUserAccountData teamsUser, string resourceUri)
        {
            try
            {
                await ProvideSyncAuthValidationDerived(teamsUser.Id, resourceUri);
            }
            catch (Exception ex)
            {
                logger.LogError(ex);
                if (EnableFallback == false) throw;
                logger.LogInfo("AuthenticatorBase.ProvideSyncAuthValidation: Falling back using custom resourceUri");
                var fallbackValue = OneAuthAuthenticator.GetFallbackAccessToken(logger, appSettings, resourceUri);
                // A non-empty fallback token is not stored or applied; it only lets this call
                // finish without error.
                if (string.IsNullOrEmpty(fallbackValue)) throw;
            }
        }

        public virtual async Task<string> GetAccessToken(string oid, string resourceUri)
        {
            try
            {
                return await GetAccessTokenDerived(oid, resourceUri);
            }
            catch (Exception ex)
            {
                // Like the methods above, this tries the fallback only when EnableFallback is set.
                logger.LogError(ex);
                if (EnableFallback == false) throw;
                logger.LogInfo("AuthenticatorBase.GetAccessToken: Falling back using custom resourceUri");
                var fallbackValue = OneAuthAuthenticator.GetFallbackAccessToken(logger, appSettings, resourceUri);
                if (string.IsNullOrEmpty(fallbackValue)) throw;
                // The fallback token is returned in place of the derived one, and callers cannot
                // tell which path produced it.
                return fallbackValue;
            }
        }

        public virtual async Task<string> GetUserObjectIdAsync()
        {
            try
            {
                // The task is awaited, so failures inside it are caught as well.
                return await GetUserObjectIdDerivedAsync();
            }
            catch (Exception ex)
            {
                logger.LogError(ex);
                logger.LogInfo("AuthenticatorBase.GetUserObjectIdAsync: Falling back using custom resourceUri");
                // This ignores EnableFallback.
                return appSettings.TeamsUserOID;
            }
        }

        #endregion
    }
}
