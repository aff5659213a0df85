/*
 * Builds the OAuth 2.0 authorization-code requests with PKCE for the Microsoft365Graph provider
 * type, and reads the user's name and email from the returned ID token. ClientId, Scope, the
 * endpoint, the challenge method and BuildUrlParameters come from the OAuthProvider base. A caller
 * opens the authorization URL with a challenge and state, exchanges the code with the matching
 * verifier, and later renews with the refresh token.
 */
using OfficeSuite.Organizer.Common.Enums;
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;

namespace OfficeSuite.OAuth2.Providers
{
    // https://learn.microsoft.com/en-us/entra/identity-platform/scopes-oidc
    // https://learn.microsoft.com/en-us/entra/identity-platform/v2-oauth2-auth-code-flow
    internal class Microsoft365GraphOAuthProvider : OAuthProvider
    {
        internal Microsoft365GraphOAuthProvider() : base(ServerProviderType.Microsoft365Graph)
        {

        }

        public override string GetAuthorizationUrl(string redirectUri, string codeChallenge, string state, string loginHint = "")
        {
            // Placeholders 0 to 7 map in order to the Format arguments; redirect URI, scope and
            // login hint are percent-escaped, while state and code challenge go in as given.
            string serverAddress = "{0}?client_id={1}&response_type=code&redirect_uri={2}&scope={3}&state={4}&login_hint={5}" +
                "&code_challenge={6}&code_challenge_method={7}";
            // A null login hint still yields an empty login_hint parameter.
            return string.Format(serverAddress, AuthorizationEndpoint, ClientId, Uri.EscapeDataString(redirectUri),
                      Uri.EscapeDataString(Scope), state, Uri.EscapeDataString(loginHint ?? string.Empty), codeChallenge, CodeChallengeMethod);
        }
 
        public override string GetTokenRequestBody(string code, string codeVerifier, string redirectUri)
        {
            // The verifier must be the one whose challenge went into the authorization URL.
            var payload = new Dictionary<string, string>
            {
                { "client_id", ClientId },
                { "scope", Uri.EscapeDataString(Scope) },
                { "code", code },
                { "redirect_uri", Uri.EscapeDataString(redirectUri) },
                { "grant_type", "authorization_code" },
                { "code_verifier", codeVerifier }
            };

            return BuildUrlParameters(payload);
        }
        // https://learn.microsoft.com/en-us/entra/identity-platform/v2-oauth2-auth-code-flow#refresh-the-access-token
        public override string GetRefreshTokenRequestBody(string refreshToken)
        {
            // Unlike the code exchange, no redirect URI or verifier is sent.
            var payload = new Dictionary<string, string>
            {
                { "client_id", ClientId },
                { "scope", Uri.EscapeDataString(Scope) },
                { "refresh_token", refreshToken },
                { "grant_type", "refresh_token" },
            };

            return BuildUrlParameters(payload);
        }

        public override AuthUserData GetUserData(string idToken)
        {
            AuthUserData authUserData = null;

            if (!string.IsNullOrEmpty(idToken))
            {
                try
                {
                    // The token is only decoded, with no signature or lifetime check; a malformed
                    // token throws into the empty catch.
                    var securityToken = new JwtSecurityToken(idToken);

                    // Claim types match case-insensitively and the first match wins.
                    var displayNameClaim = securityToken.Claims.FirstOrDefault(x => string.Compare(x.Type, "name", StringComparison.OrdinalIgnoreCase) == 0);
                    var emailClaim = securityToken.Claims.FirstOrDefault(x => string.Compare(x.Type, "email", StringComparison.OrdinalIgnoreCase) == 0);

                    if (displayNameClaim is not null || emailClaim is not null)
                    {
                        authUserData = new AuthUserData
                        {
                            DisplayName = displayNameClaim?.Value,
                            EmailAddress = emailClaim?.Value,
                        };
                    }
                }
                catch
                {

                }
            }

            // Null for an empty token, an unparsable one, or one with neither claim.
            return authUserData;
        }
    }
}
