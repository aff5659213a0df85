/*
 * Adapts the Google.Apis authorization-code flow to Facebook's OAuth endpoints. The Initializer
 * fixes the authorization and token server URLs. CreateAuthorizationCodeRequest builds a
 * FacebookAuthorizationCodeRequestUrl that joins scopes with commas rather than spaces and
 * forwards the initializer's extra query pairs. RevokeTokenUrl is stored and exposed but not read
 * inside this class.
 */
using Google.Apis.Auth.OAuth2.Requests;
using System;
using System.Collections.Generic;
using System.Linq;
using Google.Apis.Auth.OAuth2.Flows;

namespace MiraLor.BrivoVia.FacebookApi
{
    public class FacebookAuthorizationCodeFlow : AuthorizationCodeFlow
    {
        public FacebookAuthorizationCodeFlow(Initializer initializer)
            : base(initializer)
        {
            this.revokeTokenUrl = initializer.RevokeTokenUrl;
            this.userDefinedQueryParams = initializer.UserDefinedQueryParams;
        }

        private readonly string revokeTokenUrl;

        public string RevokeTokenUrl
        {
            get { return revokeTokenUrl; }
        }

        private readonly IEnumerable<KeyValuePair<string, string>> userDefinedQueryParams;

        public IEnumerable<KeyValuePair<string, string>> UserDefinedQueryParams
        {
            get { return userDefinedQueryParams; }
        }

        public override AuthorizationCodeRequestUrl CreateAuthorizationCodeRequest(string redirectUri)
        {
            var result = new FacebookAuthorizationCodeRequestUrl(new System.Uri(AuthorizationServerUrl))
            {
                ClientId = ClientSecrets.ClientId,
                Scope = string.Join(",", Scopes),
                RedirectUri = redirectUri,
                UserDefinedQueryParams = UserDefinedQueryParams,
            };

            return result;
        }

        /// <summary>
        /// Always false, so the base flow is never told to fetch a fresh token regardless of a
        /// stored one.
        /// </summary>
        public override bool ShouldForceTokenRetrieval()
        {
            return false;
        }

        public class Initializer : AuthorizationCodeFlow.Initializer
        {
            /// <summary>
            /// Passes the dialog and access-token endpoints to the base initializer, so callers set
            /// only client secrets, scopes and the two extra properties.
            /// </summary>
            public Initializer()
            : base("https://www.facebook.com/dialog/oauth", "https://graph.facebook.com/v2.3/oauth/access_token") { }

            public string RevokeTokenUrl { get; set; }

            public IEnumerable<KeyValuePair<string, string>> UserDefinedQueryParams { get; set; }
        }
    }
}
