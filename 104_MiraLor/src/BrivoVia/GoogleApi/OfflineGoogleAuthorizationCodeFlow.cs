/*
 * Google authorization-code flow whose URL requests offline access, so a refresh token can be
 * issued, and sets prompt to select_account so the account chooser appears; scopes are
 * space-joined.
 */
using Google.Apis.Auth.OAuth2.Flows;
using Google.Apis.Auth.OAuth2.Requests;

namespace MiraLor.BrivoVia.GoogleApi
{
    internal class OfflineGoogleAuthorizationCodeFlow : GoogleAuthorizationCodeFlow
    {
        public OfflineGoogleAuthorizationCodeFlow(Initializer initializer)
        : base(initializer)
        {
        }

        public override AuthorizationCodeRequestUrl CreateAuthorizationCodeRequest(string redirectUri)
        {
            var result = new GoogleAuthorizationCodeRequestUrl(new System.Uri(AuthorizationServerUrl))
            {
                ClientId = ClientSecrets.ClientId,
                Scope = string.Join(" ", Scopes),
                RedirectUri = redirectUri,
                AccessType = "offline",
                Prompt = "select_account"
            };

            return result;
        }
    }
}
