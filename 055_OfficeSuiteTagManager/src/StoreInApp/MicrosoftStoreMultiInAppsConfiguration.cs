/*
 * Wraps the sequence of store in-app entries. DefaultOfficeSuite offers Personal, Family and
 * HomeAndBusiness entries, and only the Family entry is both highlighted and selected.
 * HasMultiplePlans reports whether more than one entry is configured.
 */
using System.Collections.Generic;
using System.Linq;

namespace OfficeSuite.TagManager.StoreInApp;

public class MicrosoftStoreMultiInAppsConfiguration
{
    public MicrosoftStoreMultiInAppsConfiguration(IEnumerable<MicrosoftStoreInAppData> inApps)
    {
        this.InApps = inApps;
    }

    public static MicrosoftStoreMultiInAppsConfiguration DefaultOfficeSuite { get; } = new(new[]
    {
        new MicrosoftStoreInAppData("msstore.drarator-premium.win.yearly.50.28.7d.trial", OfficeSuiteInAppType.Personal, false, false),
        new MicrosoftStoreInAppData("msstore.drarator-multiuser.win.yearly.59.88.7d.trial", OfficeSuiteInAppType.Family, true, true),
        new MicrosoftStoreInAppData("msstore.drarator-lifetime.win.oneoff.99.99", OfficeSuiteInAppType.HomeAndBusiness, false, false),
    });

    public IEnumerable<MicrosoftStoreInAppData> InApps { get; set; }
}

public static class MicrosoftStoreMultiInAppsConfigurationExtensions
{
    /// <summary>
    /// Count() walks the sequence unless it is a collection with a known count. DefaultOfficeSuite
    /// has 3 entries, so the result is true; a single entry gives false.
    /// </summary>
    public static bool HasMultiplePlans(this MicrosoftStoreMultiInAppsConfiguration config)
    {
        return config.InApps.Count() > 1;
    }
}
