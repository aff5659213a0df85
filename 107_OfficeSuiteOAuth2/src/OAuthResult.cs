using OfficeSuite.Organizer.Common.Enums;

namespace OfficeSuite.OAuth2;

/// <summary>
/// The tokens a provider hands out for a sign-in or a refresh. An empty Token with ExpiresIn 0
/// means the provider no longer accepts the refresh token.
/// </summary>
public class OAuthResult
{
    public OAuthResult(ServerProviderType serverProviderType)
    {
        ServerProviderType = serverProviderType;
    }

    public ServerProviderType ServerProviderType { get; }

    public string Token { get; set; }

    public string RefreshToken { get; set; }

    public string IdToken { get; set; }

    /// <summary>
    /// Seconds from when the token was issued.
    /// </summary>
    public int ExpiresIn { get; set; }
}
