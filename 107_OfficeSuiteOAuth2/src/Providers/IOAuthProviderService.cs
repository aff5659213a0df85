using OfficeSuite.Organizer.Common.Enums;

namespace OfficeSuite.OAuth2.Providers;

public interface IOAuthProviderService
{
    /// <summary>
    /// The provider for the server type, or null when none signs in with OAuth2 here.
    /// </summary>
    OAuthProvider GetProvider(ServerProviderType serverProviderType);
}
