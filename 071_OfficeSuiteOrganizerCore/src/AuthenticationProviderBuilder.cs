/*
 * Builds an HTTP authentication provider for either basic credentials or OAuth. A fresh builder
 * has no scheme, so one of the With methods must run before Build, and the last one called decides
 * the provider.
 */
using System;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Protocols.Http;
using OfficeSuite.Protocols.Http.Contracts;

namespace OfficeSuite.Organizer.Core
{
    public sealed class AuthenticationProviderBuilder
    {
        private enum AuthenticationType
        {
            None,
            Basic,
            OAuth
        }

        public AuthenticationProviderBuilder(IAccessToken oAuthAccessTokenProvider)
        {
            accessToken = oAuthAccessTokenProvider;
        }

        private readonly IAccessToken accessToken;

        private string userName;
        private string password;
        private string token;

        /// <summary>
        /// Starting at None makes Build throw until WithBasicAuthentication or
        /// WithOAuthAuthentication has been called.
        /// </summary>
        private AuthenticationType authenticationType = AuthenticationType.None;

        /// <summary>
        /// Calling this after WithOAuthAuthentication switches the builder back to basic, because
        /// only the last chosen type is kept.
        /// </summary>
        public void WithBasicAuthentication(string userName, string password)
        {
            this.userName = userName;
            this.password = password;
            authenticationType = AuthenticationType.Basic;
        }

        public void WithOAuthAuthentication(string token)
        {
            this.token = token;
            authenticationType = AuthenticationType.OAuth;
        }

        public IAuthenticationProvider Build()
        {
            switch (authenticationType)
            {
                case AuthenticationType.None:
                    throw new InvalidOperationException("Invalid Authentication Type");

                case AuthenticationType.Basic:
                    return new BasicAuthenticationProvider(userName, password);

                case AuthenticationType.OAuth:
                    // The provider gets a delegate rather than a fixed token. Each time the
                    // provider runs the delegate, the current access token is read from the
                    // injected source, and the call blocks until that async lookup finishes.
                    return new OAuthAuthenticationProvider(() => { return accessToken.GetValueAsync().GetAwaiter().GetResult(); });

                default:
                    throw new InvalidOperationException($"Authentication Type {authenticationType} is not yet supported by {nameof(AuthenticationProviderBuilder)}");
            }
        }
    }
}
