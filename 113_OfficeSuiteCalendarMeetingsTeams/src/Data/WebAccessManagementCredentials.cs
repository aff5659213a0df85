/*
 * Bundles the outcome of a web token request: the token, its WebTokenRequestStatus, an optional
 * WebProviderError and a WebAccessManagementErrorCodes result. The two shorter constructors chain
 * to the full one, supplying an empty token with ProviderError status, or a null error.
 */
using Windows.Security.Authentication.Web.Core;

namespace OfficeSuite.Calendar.Meetings.Teams.Data
{
    internal sealed class WebAccessManagementCredentials
    {
        public string Token;
        public WebTokenRequestStatus TokenStatus;
        public WebProviderError Error;
        public WebAccessManagementErrorCodes result;

        public WebAccessManagementCredentials(string token, WebAccessManagementErrorCodes result, WebTokenRequestStatus status, WebProviderError error)
        {
            Token = token;
            TokenStatus = status;
            Error = error;
            this.result = result;
        }

        /// <summary>
        /// Covers a result with no token: Token becomes string.Empty, TokenStatus is ProviderError
        /// and Error is null.
        /// </summary>
        public WebAccessManagementCredentials(WebAccessManagementErrorCodes result) :
                                              this(string.Empty, result, WebTokenRequestStatus.ProviderError, null) { }


        /// <summary>
        /// Keeps the given token and status and leaves Error null.
        /// </summary>
        public WebAccessManagementCredentials(string token, WebAccessManagementErrorCodes result, WebTokenRequestStatus status) : 
                                              this(token, result, status, null) { }
    }
}
