/*
 * Contract returning the loyalty promo configuration.
 */
using OfficeSuite.TagManager.LoyaltyPromo;

namespace MiraLor.TagManager.Providers.LoyaltyPromo;

public interface ILoyaltyPromoConfigProvider
{
    LoyaltyPromoConfiguration GetLoyaltyPromoConfig();
}
