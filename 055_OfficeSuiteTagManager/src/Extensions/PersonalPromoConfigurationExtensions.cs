/*
 * A promo counts as present only when it is enabled, has a nonzero discount percentage, and has a
 * discount code that is neither empty nor whitespace.
 */
using OfficeSuite.TagManager.PersonalPromo;

namespace OfficeSuite.TagManager.Extensions;

public static class PersonalPromoConfigurationExtensions
{
    public static bool HasPersonalPromo(this PersonalPromoConfiguration config)
    {
        if (config.IsEnabled
            && config.DiscountPercentage != 0
            && !string.IsNullOrWhiteSpace(config.DiscountCode))
        {
            return true;
        }

        return false;
    }
}
