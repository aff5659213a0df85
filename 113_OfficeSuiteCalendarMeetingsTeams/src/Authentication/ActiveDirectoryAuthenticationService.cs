// Stand-in for the native ADAL sign-in wrapper: the sign-in provider is not rebuilt. It keeps the
// sign-in context it is given, and gives no token: every token request answers that credentials
// are needed.
namespace OfficeSuite.Calendar.Meetings.Teams.Authentication
{
    using System;

    internal sealed class ActiveDirectoryAuthenticationService(ITeamsSecretReader teamsSecretReader) : IActiveDirectoryAuthenticationService
    {
        private string authContext;

        public void Initialize() => authContext ??= teamsSecretReader.GetAdalAuthContext();

        public void Initialize(string authority, string clientId, string redirectUri, string loginHint) =>
            authContext ??= $"{authority};{clientId};{redirectUri};{loginHint}";

        public void InvalidateAuthContext() => authContext = null;

        public string GetAccessToken(string resource, Guid correlationId)
        {
            if (string.IsNullOrEmpty(authContext))
            {
                throw new AdalException(AdalException.ErrorReason.EmptyAuthenticationContext, "The authentication context is empty.");
            }

            throw new AdalException(AdalException.ErrorReason.EmptyAuthenticationContext, (uint)AdalStatus.ERROR_ADAL_NEED_CREDENTIAL,
                $"No sign-in provider gives a token for {resource}, correlation id {correlationId}.");
        }

        public string GetIdTokenValue(string key) =>
            throw new AdalException(AdalException.ErrorReason.FailedToGetIdToken, (uint)AdalStatus.ERROR_ADAL_NEED_CREDENTIAL, $"No id token holds {key}.");
    }
}
