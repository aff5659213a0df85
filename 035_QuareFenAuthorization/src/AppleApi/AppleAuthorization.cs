using System.Threading;
using System.Threading.Tasks;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Auth.OAuth2.Flows;
using Google.Apis.Auth.OAuth2.Requests;
using QuareFen.Authorization.BrivoViaApi;
using QuareFen.Authorization.Data;
using QuareFen.Authorization.Responses;

namespace QuareFen.Authorization.AppleApi
{
    /// <summary>
    /// Sign in with Apple: opens Apple's authorization page in the browser with the loopback listener
    /// as redirect and waits for the code, which the account service exchanges.
    /// </summary>
    public class AppleAuthorization
    {
        private const string AuthorizationUrl = "https://appleid.apple.com/auth/authorize";
        private const string TokenUrl = "https://appleid.apple.com/auth/token";

        // Client ID which we are using for now
        private const string MSAppleClientId = "YOUR_APPLE_SERVICE_ID";

        public async Task<AutorizationResult> ReceiveCodeAsync(FormattedTemplateHttpServerResponseProvider responseProvider, CancellationToken cancellationToken)
        {
            var initializer = new AuthorizationCodeFlow.Initializer(AuthorizationUrl, TokenUrl);
            initializer.ClientSecrets = new ClientSecrets { ClientId = MSAppleClientId, ClientSecret = string.Empty };
            // No scope: Apple returns the code in the query only when no name or e-mail is asked
            // for; the account service reads the address from the identity token.
            initializer.Scopes = new string[0];

            var receiver = new AuthorizationFlowExchangeCodeReceiver(new AppleAuthorizationCodeFlow(initializer));
            return await receiver.ReceiveCodeAsync(cancellationToken, responseProvider);
        }
    }

    /// <summary>
    /// Generic code flow pointed at Apple's endpoints, asking for a code in the query.
    /// </summary>
    internal class AppleAuthorizationCodeFlow : AuthorizationCodeFlow
    {
        public AppleAuthorizationCodeFlow(Initializer initializer) : base(initializer)
        {
        }

        public override AuthorizationCodeRequestUrl CreateAuthorizationCodeRequest(string redirectUri)
        {
            return new AuthorizationCodeRequestUrl(new System.Uri(AuthorizationServerUrl))
            {
                ClientId = ClientSecrets.ClientId,
                RedirectUri = redirectUri
            };
        }
    }
}
