/*
 * Builds Facebook OAuth authorization requests on top of the Google.Apis AuthorizationCodeFlow
 * machinery. FacebookAuthorization either returns a login URL aimed at the fixed redirect from
 * WebLoginConstants, or hands a flow to AuthorizationFlowExchangeCodeReceiver to get a code
 * through the loopback listener. FacebookAuthorizationCodeFlow takes Facebook's endpoints from its
 * nested Initializer. It overrides request building so scopes are comma-joined and extra query
 * parameters can be appended through FacebookAuthorizationCodeRequestUrl. Both entry points
 * configure the same client ID and the scopes public_profile and email.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Auth.OAuth2.Flows;
using Google.Apis.Auth.OAuth2.Requests;
using QuareFen.Authorization.Data;
using QuareFen.Authorization.Responses;
using QuareFen.Authorization.BrivoViaApi;
using QuareFen.Authorization.Server;

namespace QuareFen.Authorization.FacebookApi
{   
    public class FacebookAuthorization
    {
        // Client ID which we are using for now
        private const string MSFacebookClientId = "YOUR_FACEBOOK_APP_ID";

        /// <summary>
        /// This only builds the URL. No state parameter is set, and nothing here waits for or
        /// checks the redirect.
        /// </summary>
        public string BuildAuthorizationUrl()
        {
            var initializer = new FacebookAuthorizationCodeFlow.Initializer();
            initializer.ClientSecrets = new ClientSecrets { ClientId = MSFacebookClientId, ClientSecret = string.Empty };
            initializer.Scopes = new[] { "public_profile", "email" };

            // Despite its name, this variable is the flow itself, used only to build the request
            // URL.
            var receiver = new FacebookAuthorizationCodeFlow(initializer);
            
            return receiver
                .CreateAuthorizationCodeRequest(WebLoginConstants.FacebookRedirectUrl)
                .Build()
                .ToString();
        }

        /// <summary>
        /// Opens the Facebook login in the browser with the loopback listener as redirect and waits
        /// for the code; the browser gets the provider's success or error page.
        /// </summary>
        public async Task<AutorizationResult> ReceiveCodeAsync(FormattedTemplateHttpServerResponseProvider responseProvider, CancellationToken cancellationToken)
        {
            var initializer = new FacebookAuthorizationCodeFlow.Initializer();
            initializer.ClientSecrets = new ClientSecrets { ClientId = MSFacebookClientId, ClientSecret = string.Empty };
            initializer.Scopes = new[] { "public_profile", "email" };

            // The redirect here is the loopback listener's address, not the fixed URL that
            // BuildAuthorizationUrl uses.
            var receiver = new AuthorizationFlowExchangeCodeReceiver(new FacebookAuthorizationCodeFlow(initializer));
            return await receiver.ReceiveCodeAsync(cancellationToken, responseProvider);
        }
    }

    internal class FacebookAuthorizationCodeFlow : AuthorizationCodeFlow
    {
        private readonly string revokeTokenUrl;
        private readonly IEnumerable<KeyValuePair<string, string>> userDefinedQueryParams;

        public FacebookAuthorizationCodeFlow(Initializer initializer)
          : base(initializer)
        {
            // Both values are copied from the initializer and stay null unless it set them.
            // Neither entry point above sets them.
            revokeTokenUrl = initializer.RevokeTokenUrl;
            userDefinedQueryParams = initializer.UserDefinedQueryParams;
        }

        public string RevokeTokenUrl => revokeTokenUrl;

        public IEnumerable<KeyValuePair<string, string>> UserDefinedQueryParams => userDefinedQueryParams;

        /// <summary>
        /// Facebook gets a comma-separated scope list, for example public_profile,email, unlike the
        /// space-separated list in the Google flow. The state is added later by the receiver.
        /// </summary>
        public override AuthorizationCodeRequestUrl CreateAuthorizationCodeRequest(string redirectUri)
        {
            return new FacebookAuthorizationCodeRequestUrl(new Uri(AuthorizationServerUrl))
            {
                ClientId = ClientSecrets.ClientId,
                Scope = string.Join(",", Scopes),
                RedirectUri = redirectUri,
                UserDefinedQueryParams = UserDefinedQueryParams
            };
        }

        /// <summary>
        /// Returning false lets a stored token be used instead of always requesting a new one.
        /// </summary>
        public override bool ShouldForceTokenRetrieval()
        {
            return false;
        }

        /// <summary>
        /// This hides the base Initializer so that construction fixes Facebook's authorization and
        /// token endpoints.
        /// </summary>
        public new class Initializer : AuthorizationCodeFlow.Initializer
        {
            public Initializer() : base(FacebookAuthConsts.AuthorizationUrl, FacebookAuthConsts.TokenUrl) { }

            public string RevokeTokenUrl { get; set; }

            public IEnumerable<KeyValuePair<string, string>> UserDefinedQueryParams { get; set; }
        }
    }

    internal class FacebookAuthorizationCodeRequestUrl : AuthorizationCodeRequestUrl
    {
        public FacebookAuthorizationCodeRequestUrl(Uri authorizationServerUrl) : base(authorizationServerUrl)
        {
        }

        /// <summary>
        /// The UserDefinedQueries type makes the library add each key/value pair as its own query
        /// parameter.
        /// </summary>
        [Google.Apis.Util.RequestParameter("user_defined_query_params", Google.Apis.Util.RequestParameterType.UserDefinedQueries)]
        public IEnumerable<KeyValuePair<string, string>> UserDefinedQueryParams { get; set; }
    }
}
