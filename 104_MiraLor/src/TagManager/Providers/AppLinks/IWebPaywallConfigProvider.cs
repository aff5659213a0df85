/*
 * Contract returning the web paywall configuration object.
 */
using OfficeSuite.TagManager.AppLinks;

namespace MiraLor.TagManager.Providers.AppLinks;

public interface IWebPaywallConfigProvider
{
    WebPaywallConfig GetWebPaywallConfig();
}
