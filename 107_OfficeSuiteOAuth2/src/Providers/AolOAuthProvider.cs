/*
 * Supplies AOL-specific OAuth2 details: an authorization URL using a PKCE S256 challenge, form
 * bodies for code exchange and refresh, and name and email read from an ID token. Its flags ask
 * for a custom redirect URL and a Basic authorization header on refresh, with no Accept header.
 */
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using OfficeSuite.Organizer.Common.Enums;

namespace OfficeSuite.OAuth2.Providers;

class AolOAuthProvider : OAuthProvider
{
    internal AolOAuthProvider()
        : base(ServerProviderType.Aol) { }

    public override bool UseCustomRedirectUrl => true;

    public override bool WebRequestRequiresAcceptHeader => false;

    public override bool WebRequestRequiresBasicAuthorizationHeader => true;

    public override string GetAuthorizationUrl(string redirectUri, string codeChallenge, string state, string loginHint = "")
    {
        var authorize =
        "{0}?client_id={1}&redirect_uri={2}&response_type=code&language=en-US" +
            "&state={3}&scope={4}&code_challenge={5}&code_challenge_method=S256&login_hint={6}";

        return string.Format(authorize,
            AuthorizationEndpoint,
            ClientId,
            System.Uri.EscapeDataString(redirectUri),
            state,
            Scope,
            codeChallenge,
            loginHint.Split('@')[0]
        );
    }

    public override string GetTokenRequestBody(string code, string codeVerifier, string redirectUri)
    {
        // The code verifier proves possession of the challenge sent in the authorization URL.
        var tokenBody = "grant_type=authorization_code" +
                                "&code={0}" +
                                "&redirect_uri={1}" +
                                "&client_id={2}" +
                                "&client_secret={3}" +
                                "&code_verifier={4}";
        return string.Format(tokenBody,
            code,
            System.Uri.EscapeDataString(redirectUri),
            ClientId,
            ClientSecret,
            codeVerifier
           );
    }

    public override string GetRefreshTokenRequestBody(string refreshToken)
    {
        Dictionary<string, string> parameters = new Dictionary<string, string>();

        parameters.Add("grant_type", "refresh_token");
        // Refresh uses the fixed value "oob" rather than the sign-in redirect URI.
        parameters.Add("redirect_uri", "oob");
        parameters.Add("refresh_token", refreshToken);
        parameters.Add("client_id", ClientId);
        // Credentials also go in the body, in addition to the Basic header that the blocking
        // refresh adds for this provider.
        parameters.Add("client_secret", ClientSecret);

        return BuildUrlParameters(parameters);
    }

    /// <summary>
    /// Returns null for an empty token, a token that fails to parse, or a token with neither a name
    /// nor an email claim; one of the two is enough.
    /// </summary>
    public override AuthUserData GetUserData(string idToken)
    {
        AuthUserData authUserData = null;
        if (!string.IsNullOrEmpty(idToken))
        {
            try
            {
                JwtSecurityToken jwt = new JwtSecurityToken(idToken);

                // Claim types are matched case-insensitively, and the first match is taken.
                var nameClaim = jwt.Claims.FirstOrDefault(x => String.Compare(x.Type, "name", StringComparison.OrdinalIgnoreCase) == 0);
                var emailClaim = jwt.Claims.FirstOrDefault(x => String.Compare(x.Type, "email", StringComparison.OrdinalIgnoreCase) == 0);

                if (nameClaim != null || emailClaim != null)
                {
                    authUserData = new AuthUserData
                    {
                        DisplayName = nameClaim?.Value,
                        EmailAddress = emailClaim?.Value
                    };
                }
            }
            catch
            {
                return null;
            }
        }
        return authUserData;
    }
}
