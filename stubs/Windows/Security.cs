// Stand-in for the Windows Runtime web account types (Windows.Security.*): the suite's calls only.
// The operating system's account broker is a sign-in service and is not rebuilt: it knows no
// account provider, so no account is ever found.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Windows.Security.Credentials
{
    public sealed class WebAccountProvider
    {
    }

    public sealed class WebAccount
    {
        public IReadOnlyDictionary<string, string> Properties { get; } = new Dictionary<string, string>();
    }
}

namespace Windows.Security.Authentication.Web.Core
{
    using Windows.Security.Credentials;

    public enum WebTokenRequestStatus
    {
        Success,
        UserCancel,
        AccountSwitch,
        UserInteractionRequired,
        AccountProviderNotAvailable,
        ProviderError,
    }

    public sealed class WebProviderError
    {
    }

    public static class WebAuthenticationCoreManager
    {
        public static Task<WebAccountProvider> FindAccountProviderAsync(string webAccountProviderId, string authority) =>
            Task.FromResult<WebAccountProvider>(null);

        public static Task<WebAccount> FindAccountAsync(WebAccountProvider provider, string webAccountId) =>
            Task.FromResult<WebAccount>(null);
    }
}
