/*
 * Opens a web paywall asynchronously from a trigger name and GA4 user-flow data. The paywall
 * config is optional and may be null.
 */
#nullable enable

namespace MiraLor.BrivoVia.Upgrade
{
    using System.Threading.Tasks;
    using OfficeSuite.TagManager.AppLinks;
    using MiraLor.Utils.Analytics;

    public interface IWebPaywallService
    {
        Task Open(
            string clickedBy,
            GA4UserFlowData userFlowData,
            WebPaywallConfig? webPaywallConfig);
    }
}
