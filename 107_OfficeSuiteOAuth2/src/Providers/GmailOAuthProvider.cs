using System;
using System.Collections.Generic;
using OfficeSuite.Organizer.Common.Enums;

namespace OfficeSuite.OAuth2.Providers;

/// <summary>
/// Google's sign-in for Gmail's IMAP and SMTP: PKCE with the client secret of an installed
/// application, redirecting to the local server; offline access asks for a refresh token.
/// </summary>
class GmailOAuthProvider : OAuthProvider
{
    internal GmailOAuthProvider()
        : base(ServerProviderType.Gmail) { }

    public override string GetAuthorizationUrl(string redirectUri, string codeChallenge, string state, string loginHint = "")
    {
        return AuthorizationEndpoint + "?" + BuildUrlParameters(new Dictionary<string, string>
        {
            ["client_id"] = ClientId,
            ["redirect_uri"] = Uri.EscapeDataString(redirectUri),
            ["response_type"] = "code",
            ["scope"] = Uri.EscapeDataString(Scope),
            ["state"] = state,
            ["code_challenge"] = codeChallenge,
            ["code_challenge_method"] = CodeChallengeMethod,
            ["access_type"] = "offline",
            ["login_hint"] = Uri.EscapeDataString(loginHint ?? string.Empty),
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
            ["refresh_token"] = refreshToken,
            ["client_id"] = ClientId,
            ["client_secret"] = ClientSecret,
        });
    }

    public override AuthUserData GetUserData(string idToken) => UserDataFromIdToken(idToken);
}
