using System;
using System.Collections.Generic;
using OfficeSuite.Organizer.Common.Enums;

namespace OfficeSuite.OAuth2.Providers;

/// <summary>
/// Yahoo's sign-in, the same platform as AOL's: PKCE, the client credentials as a Basic header on
/// the blocking refresh path, and an address of the registration as redirect where the settings
/// give one.
/// </summary>
class YahooOAuthProvider : OAuthProvider
{
    internal YahooOAuthProvider()
        : base(ServerProviderType.Yahoo) { }

    public override bool UseCustomRedirectUrl => true;

    public override bool WebRequestRequiresAcceptHeader => false;

    public override bool WebRequestRequiresBasicAuthorizationHeader => true;

    public override string GetAuthorizationUrl(string redirectUri, string codeChallenge, string state, string loginHint = "")
    {
        return AuthorizationEndpoint + "?" + BuildUrlParameters(new Dictionary<string, string>
        {
            ["client_id"] = ClientId,
            ["redirect_uri"] = Uri.EscapeDataString(redirectUri),
            ["response_type"] = "code",
            ["language"] = "en-US",
            ["state"] = state,
            ["scope"] = Uri.EscapeDataString(Scope),
            ["code_challenge"] = codeChallenge,
            ["code_challenge_method"] = CodeChallengeMethod,
            ["login_hint"] = Uri.EscapeDataString((loginHint ?? string.Empty).Split('@')[0]),
        });
    }

    public override string GetTokenRequestBody(string code, string codeVerifier, string redirectUri)
    {
        return BuildUrlParameters(new Dictionary<string, string>
        {
            ["grant_type"] = "authorization_code",
            ["code"] = code,
            ["redirect_uri"] = Uri.EscapeDataString(redirectUri),
            ["client_id"] = ClientId,
            ["client_secret"] = ClientSecret,
            ["code_verifier"] = codeVerifier,
        });
    }

    public override string GetRefreshTokenRequestBody(string refreshToken)
    {
        return BuildUrlParameters(new Dictionary<string, string>
        {
            ["grant_type"] = "refresh_token",
            ["redirect_uri"] = "oob",
            ["refresh_token"] = refreshToken,
            ["client_id"] = ClientId,
            ["client_secret"] = ClientSecret,
        });
    }

    public override AuthUserData GetUserData(string idToken) => UserDataFromIdToken(idToken);
}
