/*
 * Maps the deserialized JSON shape onto the app-side InAppsConfiguration by copying all four
 * properties unchanged.
 */
namespace OfficeSuite.TagManager.InApps;

public class JsonToInAppsConfigConverter
{
    /// <summary>
    /// A null config throws on the first property access.
    /// </summary>
    public InAppsConfiguration Convert(InAppsJsonConfig config)
    {
        return new InAppsConfiguration()
        {
            InAppYearly = config.InAppYearly,
            InAppOneOff = config.InAppOneOff,
            InAppUltimatePersonal = config.InAppUltimatePersonal,
            DiscountCode = config.DiscountCode,
        };
    }
}
