using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using OfficeSuite.Organizer.Common.Enums;

namespace OfficeSuite.OAuth2.Providers;

/// <summary>
/// One sign-in provider: where its user signs in and where codes and refresh tokens are turned
/// into tokens, with the client registration used there. Each value is the built-in one for the
/// provider's server type unless the program's settings give "OAuth2:{type}:{name}"
/// (ClientId, ClientSecret, Scope, AuthorizationEndpoint, TokenEndpoint, UserDataEndpoint).
/// </summary>
public abstract class OAuthProvider
{
    private static readonly Dictionary<ServerProviderType, Dictionary<string, string>> BuiltIn = new()
    {
        [ServerProviderType.Microsoft365Graph] = new()
        {
            [nameof(AuthorizationEndpoint)] = "https://login.microsoftonline.com/common/oauth2/v2.0/authorize",
            [nameof(TokenEndpoint)] = "https://login.microsoftonline.com/common/oauth2/v2.0/token",
            [nameof(UserDataEndpoint)] = "https://graph.microsoft.com/oidc/userinfo",
            [nameof(Scope)] = "openid profile email offline_access https://graph.microsoft.com/Mail.ReadWrite https://graph.microsoft.com/Mail.Send https://graph.microsoft.com/Calendars.ReadWrite https://graph.microsoft.com/Contacts.ReadWrite",
        },
        [ServerProviderType.Aol] = new()
        {
            [nameof(AuthorizationEndpoint)] = "https://api.login.aol.com/oauth2/request_auth",
            [nameof(TokenEndpoint)] = "https://api.login.aol.com/oauth2/get_token",
            [nameof(UserDataEndpoint)] = "https://api.login.aol.com/openid/v1/userinfo",
            [nameof(Scope)] = "openid mail-w",
        },
        [ServerProviderType.Gmail] = new()
        {
            [nameof(AuthorizationEndpoint)] = "https://accounts.google.com/o/oauth2/v2/auth",
            [nameof(TokenEndpoint)] = "https://oauth2.googleapis.com/token",
            [nameof(UserDataEndpoint)] = "https://openidconnect.googleapis.com/v1/userinfo",
            [nameof(Scope)] = "openid email profile https://mail.google.com/",
        },
        [ServerProviderType.OutlookHotmail] = new()
        {
            [nameof(AuthorizationEndpoint)] = "https://login.microsoftonline.com/consumers/oauth2/v2.0/authorize",
            [nameof(TokenEndpoint)] = "https://login.microsoftonline.com/consumers/oauth2/v2.0/token",
            [nameof(UserDataEndpoint)] = "https://graph.microsoft.com/oidc/userinfo",
            [nameof(Scope)] = "openid profile email offline_access https://outlook.office.com/IMAP.AccessAsUser.All https://outlook.office.com/SMTP.Send",
        },
        [ServerProviderType.Yahoo] = new()
        {
            [nameof(AuthorizationEndpoint)] = "https://api.login.yahoo.com/oauth2/request_auth",
            [nameof(TokenEndpoint)] = "https://api.login.yahoo.com/oauth2/get_token",
            [nameof(UserDataEndpoint)] = "https://api.login.yahoo.com/openid/v1/userinfo",
            [nameof(Scope)] = "openid mail-w",
        },
        [ServerProviderType.Microsoft365Exchange] = new()
        {
            [nameof(AuthorizationEndpoint)] = "https://login.microsoftonline.com/common/oauth2/v2.0/authorize",
            [nameof(TokenEndpoint)] = "https://login.microsoftonline.com/common/oauth2/v2.0/token",
            [nameof(UserDataEndpoint)] = "https://graph.microsoft.com/oidc/userinfo",
            [nameof(Scope)] = "openid profile email offline_access https://outlook.office365.com/EWS.AccessAsUser.All",
        },
    };

    protected OAuthProvider(ServerProviderType serverProviderType)
    {
        ServerProviderType = serverProviderType;
        ClientId = Setting(nameof(ClientId));
        ClientSecret = Setting(nameof(ClientSecret));
        Scope = Setting(nameof(Scope));
        AuthorizationEndpoint = Setting(nameof(AuthorizationEndpoint));
        TokenEndpoint = Setting(nameof(TokenEndpoint));
        UserDataEndpoint = Setting(nameof(UserDataEndpoint));
    }

    public ServerProviderType ServerProviderType { get; }

    public string ClientId { get; internal set; }

    public string ClientSecret { get; internal set; }

    public string Scope { get; internal set; }

    public string AuthorizationEndpoint { get; internal set; }

    public string TokenEndpoint { get; internal set; }

    public string UserDataEndpoint { get; internal set; }

    /// <summary>
    /// PKCE: the code challenge is the SHA-256 of the verifier.
    /// </summary>
    public string CodeChallengeMethod => "S256";

    /// <summary>
    /// True where the provider redirects to an address of its registration rather than to the
    /// local server; <see cref="IOAuthRedirectUrlProvider"/> gives that address.
    /// </summary>
    public virtual bool UseCustomRedirectUrl => false;

    public virtual bool WebRequestRequiresAcceptHeader => true;

    public virtual bool WebRequestRequiresBasicAuthorizationHeader => false;

    public abstract string GetAuthorizationUrl(string redirectUri, string codeChallenge, string state, string loginHint = "");

    public abstract string GetTokenRequestBody(string code, string codeVerifier, string redirectUri);

    public abstract string GetRefreshTokenRequestBody(string refreshToken);

    /// <summary>
    /// The user named in the ID token, or null when it names none.
    /// </summary>
    public abstract AuthUserData GetUserData(string idToken);

    /// <summary>
    /// Joins the pairs as "name=value&amp;..." in their order; values go as given, so callers
    /// escape what needs it.
    /// </summary>
    protected static string BuildUrlParameters(IDictionary<string, string> parameters)
    {
        return string.Join("&", parameters.Select(parameter => parameter.Key + "=" + parameter.Value));
    }

    /// <summary>
    /// The user that the ID token's "name" and "email" claims name (the first of each, by any
    /// case), or null for an empty or unreadable token or one with neither claim.
    /// </summary>
    protected static AuthUserData UserDataFromIdToken(string idToken)
    {
        if (string.IsNullOrEmpty(idToken))
        {
            return null;
        }

        try
        {
            var claims = new System.IdentityModel.Tokens.Jwt.JwtSecurityToken(idToken).Claims;
            var name = claims.FirstOrDefault(claim => string.Equals(claim.Type, "name", System.StringComparison.OrdinalIgnoreCase));
            var email = claims.FirstOrDefault(claim => string.Equals(claim.Type, "email", System.StringComparison.OrdinalIgnoreCase));
            return name == null && email == null ? null : new AuthUserData { DisplayName = name?.Value, EmailAddress = email?.Value };
        }
        catch
        {
            return null;
        }
    }

    private string Setting(string name)
    {
        string value = ConfigurationManager.AppSettings[$"OAuth2:{ServerProviderType}:{name}"];
        if (value == null && BuiltIn.TryGetValue(ServerProviderType, out var builtIn))
        {
            builtIn.TryGetValue(name, out value);
        }

        return value ?? string.Empty;
    }
}
