using System;
using System.Collections.Generic;
using OfficeSuite.Organizer.Common.Enums;

namespace OfficeSuite.OAuth2.Providers;

/// <summary>
/// The Microsoft account sign-in of Outlook.com and Hotmail for their IMAP and SMTP: a public
/// client with PKCE, redirecting to the local server.
/// </summary>
class OutlookHotmailOAuthProvider : OAuthProvider
{
    internal OutlookHotmailOAuthProvider()
        : this(ServerProviderType.OutlookHotmail) { }

    /// <summary>
    /// The Microsoft identity platform's form, which Microsoft 365's Exchange sign-in shares.
    /// </summary>
    protected OutlookHotmailOAuthProvider(ServerProviderType serverProviderType)
        : base(serverProviderType) { }

    public override string GetAuthorizationUrl(string redirectUri, string codeChallenge, string state, string loginHint = "")
    {
        return AuthorizationEndpoint + "?" + BuildUrlParameters(new Dictionary<string, string>
        {
            ["client_id"] = ClientId,
            ["response_type"] = "code",
            ["redirect_uri"] = Uri.EscapeDataString(redirectUri),
            ["scope"] = Uri.EscapeDataString(Scope),
            ["state"] = state,
            ["login_hint"] = Uri.EscapeDataString(loginHint ?? string.Empty),
            ["code_challenge"] = codeChallenge,
            ["code_challenge_method"] = CodeChallengeMethod,
        });
    }

    public override string GetTokenRequestBody(string code, string codeVerifier, string redirectUri)
    {
        return BuildUrlParameters(new Dictionary<string, string>
        {
            ["client_id"] = ClientId,
            ["scope"] = Uri.EscapeDataString(Scope),
            ["code"] = code,
            ["redirect_uri"] = Uri.EscapeDataString(redirectUri),
            ["grant_type"] = "authorization_code",
            ["code_verifier"] = codeVerifier,
        });
    }

    public override string GetRefreshTokenRequestBody(string refreshToken)
    {
        return BuildUrlParameters(new Dictionary<string, string>
        {
            ["client_id"] = ClientId,
            ["scope"] = Uri.EscapeDataString(Scope),
            ["refresh_token"] = refreshToken,
            ["grant_type"] = "refresh_token",
        });
    }

    public override AuthUserData GetUserData(string idToken) => UserDataFromIdToken(idToken);
}
