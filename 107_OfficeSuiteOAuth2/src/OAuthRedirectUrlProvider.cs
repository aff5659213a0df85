using System.Configuration;
using OfficeSuite.OAuth2.Providers;

namespace OfficeSuite.OAuth2;

/// <summary>
/// The local server's own address, unless the provider redirects to an address of its
/// registration: that one comes from the setting "OAuth2:{type}:RedirectUrl" and must lead the
/// browser on to the local server.
/// </summary>
public class OAuthRedirectUrlProvider : IOAuthRedirectUrlProvider
{
    public string GetRedirectUrl(OAuthProvider provider, string localServerUrl)
    {
        if (provider.UseCustomRedirectUrl)
        {
            string customUrl = ConfigurationManager.AppSettings[$"OAuth2:{provider.ServerProviderType}:RedirectUrl"];
            if (!string.IsNullOrEmpty(customUrl))
            {
                return customUrl;
            }
        }

        return localServerUrl;
    }
}
