/*
 * Contract returning the UWP multi in-apps configuration.
 */
using OfficeSuite.TagManager.StoreInApp;

namespace MiraLor.TagManager.Providers.InApps;

public interface IUwpMultiInAppsConfigProvider
{
        public UwpMultiInAppsConfiguration GetUwpMultiInAppsConfig();
}
