/*
 * Gets a Google authorization code through the browser and loopback listener for a client ID the
 * caller supplies. Both ReceiveCodeAsync overloads build the same flow with profile and email
 * scopes and pass it to AuthorizationFlowExchangeCodeReceiver. They differ only in whether the
 * browser gets a fixed message or a page chosen by success. OfflineGoogleAuthorizationCodeFlow
 * changes the authorization request to ask for offline access and to show the account chooser.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Auth.OAuth2.Flows;
using Google.Apis.Auth.OAuth2.Requests;
using QuareFen.Authorization.Data;
using QuareFen.Authorization.Responses;
using QuareFen.Authorization.BrivoViaApi;
using QuareFen.Authorization.Server;

namespace QuareFen.Authorization.GoogleApi
{
    public class GoogleAuthorization
    {
        public async Task<AutorizationResult> ReceiveCodeAsync(string clientId, string responseMessage, CancellationToken cancellationToken)
        {
            var receiver = new AuthorizationFlowExchangeCodeReceiver(CreateFlow(clientId));
            return await receiver.ReceiveCodeAsync(cancellationToken, responseMessage);
        }

        /// <summary>
        /// As above, answering the browser with the provider's success or error page.
        /// </summary>
        public async Task<AutorizationResult> ReceiveCodeAsync(string clientId, FormattedTemplateHttpServerResponseProvider responseProvider, CancellationToken cancellationToken)
        {
            var receiver = new AuthorizationFlowExchangeCodeReceiver(CreateFlow(clientId));
            return await receiver.ReceiveCodeAsync(cancellationToken, responseProvider);
        }

        /// <summary>
        /// Each call builds a new flow, so no flow instance is kept between sign-ins.
        /// </summary>
        private AuthorizationCodeFlow CreateFlow(string clientId)
        {
            var initializer = new GoogleAuthorizationCodeFlow.Initializer();
            initializer.ClientSecrets = new ClientSecrets { ClientId = clientId, ClientSecret = string.Empty };
            initializer.Scopes = new[] { "profile", "email" };

            return new OfflineGoogleAuthorizationCodeFlow(initializer);
        }
    }

    internal class OfflineGoogleAuthorizationCodeFlow : GoogleAuthorizationCodeFlow
    {
        public OfflineGoogleAuthorizationCodeFlow(GoogleAuthorizationCodeFlow.Initializer initializer)
             : base(initializer)
        {

        }

        /// <summary>
        /// Scopes are space-joined, for example "profile email". Setting access_type to offline
        /// asks Google to issue a refresh token when the code is exchanged. No state is set here;
        /// the receiver adds it after this returns.
        /// </summary>
        public override AuthorizationCodeRequestUrl CreateAuthorizationCodeRequest(string redirectUri)
        {
            return new GoogleAuthorizationCodeRequestUrl(new Uri(AuthorizationServerUrl))
            {
                ClientId = ClientSecrets.ClientId,
                Scope = string.Join(" ", Scopes),
                RedirectUri = redirectUri,
                AccessType = "offline",
                Prompt = "select_account"
                // Use prompt=select_account instead of prompt=consent
                // source: https://stackoverflow.com/a/14443444
                // to support consent prompt: https://stackoverflow.com/a/70788194
                // Having both not supported and then we would need to check the 30 days rule.
                // This is simpler solution
            };
        }
    }
}
