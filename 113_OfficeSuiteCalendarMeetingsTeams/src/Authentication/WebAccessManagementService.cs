namespace OfficeSuite.Calendar.Meetings.Teams.Authentication
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Windows.Security.Authentication.Web.Core;
    using Windows.Security.Credentials;

    /// <summary>
    /// Finds web account providers and accounts through the Windows Web Account Manager.
    /// </summary>
    internal sealed class WebAccessManagementService : IWebAccessManagementService
    {
        public async Task<IWebAccessManagementAccountProvider> FindAccountProviderAsync(string webAccountProviderId, string authority)
        {
            var provider = await WebAuthenticationCoreManager.FindAccountProviderAsync(webAccountProviderId, authority);
            return provider == null ? null : new AccountProvider(provider);
        }

        public async Task<IWebAccessManagementAccount> FindAccountAsync(IWebAccessManagementAccountProvider provider, string webAccountId)
        {
            var account = await WebAuthenticationCoreManager.FindAccountAsync(provider.Parent, webAccountId);
            return account == null ? null : new Account(account);
        }

        private sealed class AccountProvider(WebAccountProvider parent) : IWebAccessManagementAccountProvider
        {
            public WebAccountProvider Parent => parent;
        }

        private sealed class Account(WebAccount parent) : IWebAccessManagementAccount
        {
            public IReadOnlyDictionary<string, string> Properties => parent.Properties;

            public WebAccount Parent => parent;
        }
    }
}
