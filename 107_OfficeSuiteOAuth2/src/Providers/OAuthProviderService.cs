using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Organizer.Common.Enums;

namespace OfficeSuite.OAuth2.Providers;

/// <summary>
/// Holds one instance of each provider, made when the service is.
/// </summary>
internal class OAuthProviderService : IOAuthProviderService
{
    private readonly Dictionary<ServerProviderType, OAuthProvider> providers;

    public OAuthProviderService()
    {
        providers = new OAuthProvider[]
        {
            new AolOAuthProvider(),
            new Microsoft365GraphOAuthProvider(),
            new GmailOAuthProvider(),
            new OutlookHotmailOAuthProvider(),
            new YahooOAuthProvider(),
            new Microsoft365ExchangeOAuthProvider(),
        }.ToDictionary(provider => provider.ServerProviderType);
    }

    public OAuthProvider GetProvider(ServerProviderType serverProviderType)
    {
        return providers.TryGetValue(serverProviderType, out var provider) ? provider : null;
    }
}
