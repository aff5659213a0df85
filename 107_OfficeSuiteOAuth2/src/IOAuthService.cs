using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Organizer.Common.Enums;

namespace OfficeSuite.OAuth2;

/// <summary>
/// Browser sign-in with a provider, the signed-in user's name and address, and token refresh.
/// </summary>
public interface IOAuthService
{
    /// <summary>
    /// The address the user signs in at, once the latest sign-in has started; null before any.
    /// </summary>
    Task<string> GetCurrentAuthorizationUrl();

    Task<OAuthResult> SendAuthenticateRequest(ServerProviderType serverProviderType, string successHtml, string errorHtml, string loginHint, CancellationToken cancellationToken);

    Task<AuthUserData> GetAuthPersonalData(ServerProviderType serverProviderType, string idToken, string accessToken);

    OAuthResult RefreshAccessToken(ServerProviderType serverProviderType, string refreshToken);

    Task<OAuthResult> RefreshAccessTokenAsync(ServerProviderType serverProviderType, string refreshToken);
}
