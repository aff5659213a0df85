using OfficeSuite.OAuth2.Providers;

namespace OfficeSuite.OAuth2;

/// <summary>
/// The address that the provider sends the browser back to after the sign-in.
/// </summary>
public interface IOAuthRedirectUrlProvider
{
    string GetRedirectUrl(OAuthProvider provider, string localServerUrl);
}
