/*
 * Records one authentication choice and then builds the matching HTTP authentication provider.
 * Call WithBasicAuthentication or WithOAuthAuthentication before Build. If both are called, the
 * later call decides the type. Calling Build without either throws, because the type is still
 * None.
 */
using System;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Protocols.Http;
using OfficeSuite.Protocols.Http.Contracts;

namespace OfficeSuite.Calendar.Core
{
    public sealed class AuthenticationProviderBuilder
    {
        private enum AuthenticationType
        {
            None,
            Basic,
            OAuth
        }

        private readonly IOAuthAccessTokenProvider oAuthAccessTokenProvider;
        private string userName;
        private string password;
        private string token;
        /// <summary>
        /// Starts as None, the enum default, which Build rejects.
        /// </summary>
        private AuthenticationType authenticationType;

        public AuthenticationProviderBuilder(IOAuthAccessTokenProvider oAuthAccessTokenProvider)
        {
            this.oAuthAccessTokenProvider = oAuthAccessTokenProvider;
        }

        public void WithBasicAuthentication(string userName, string password)
        {
            this.userName = userName;
            this.password = password;
            // The basic credentials stay in fields until Build passes them on. A later switch to
            // OAuth leaves them set but not read.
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
                    // The provider gets a delegate, so no token is fetched during Build; each
                    // fetch goes to the injected provider when the delegate is invoked.
                    return new OAuthAuthenticationProvider(() => this.oAuthAccessTokenProvider.GetAccessToken());
                default:
                    // Reached only by a value outside the three named members.
                    throw new InvalidOperationException(string.Format("Authentication Type {0} is not yet supported by {1}", authenticationType, nameof(AuthenticationProviderBuilder)));
            }
        }
    }
}
