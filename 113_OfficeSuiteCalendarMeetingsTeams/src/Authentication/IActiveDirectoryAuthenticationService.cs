/*
 * Contract for Active Directory authentication: initialize, get ID-token values or access tokens
 * per resource and correlation id, and invalidate the context.
 */
using System;

namespace OfficeSuite.Calendar.Meetings.Teams.Authentication
{
    internal interface IActiveDirectoryAuthenticationService
    {
        string GetIdTokenValue(string key);
        string GetAccessToken(string resource, Guid correlationId);

        void InvalidateAuthContext();

        void Initialize();

        void Initialize(string authority, string clientId, string redirectUri, string loginHint);
    }
}
