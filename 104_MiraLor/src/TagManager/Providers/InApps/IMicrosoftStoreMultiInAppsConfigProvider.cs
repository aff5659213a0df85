using OfficeSuite.TagManager.StoreInApp;

namespace MiraLor.TagManager.Providers.InApps;

/// <summary>
/// Supplies the Microsoft Store configuration for offering several in-app products.
/// </summary>
public interface IMicrosoftStoreMultiInAppsConfigProvider
{
    MicrosoftStoreMultiInAppsConfiguration GetUwpMultiInAppsConfig();
}
