using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MiraLor.OfficeSuiteUrl;
using MiraLor.Utils;
using QuareFen.BrivoVia;

namespace MiraLor.Account
{
    /// <summary>
    /// Opens the account's pages on the accounts site in the browser, signed in there with a one-time exchange code
    /// when the user is signed in here.
    /// </summary>
    public class ManageAccount : IManageAccount
    {
        private readonly IBrivoViaService brivoViaService;
        private readonly IOfficeSuiteUrlBuilder urlBuilder;

        public ManageAccount(IBrivoViaService brivoViaService, IOfficeSuiteUrlBuilder urlBuilder)
        {
            this.brivoViaService = brivoViaService;
            this.urlBuilder = urlBuilder;
        }

        public async Task Manage()
        {
            var user = brivoViaService.User;
            string exchangeCode = user?.IsLogged == true
                ? await brivoViaService.GetExchangeCodeForWeb(CancellationToken.None)
                : null;
            UriUtils.OpenSafe(urlBuilder.BuildManageAccountUrl(AppConfiguration.OfficeSuiteAccountsLinkUrl, exchangeCode, user?.Account));
        }

        /// <summary>
        /// Opens the linked devices of the subscription whose device slots are full (the licence limit's case).
        /// </summary>
        public async Task ManageDevices(CancellationToken cancellationToken)
        {
            var user = brivoViaService.User;
            string exchangeCode = await brivoViaService.GetExchangeCodeForWeb(cancellationToken);
            string subscriptionId = brivoViaService.ApplicationMode?.SubscriptionsWithFullSlots?.FirstOrDefault();
            UriUtils.OpenSafe(urlBuilder.BuildManageDevicesUrl(AppConfiguration.OfficeSuiteAccountsLinkUrl, user.Account, exchangeCode, subscriptionId));
        }
    }
}
