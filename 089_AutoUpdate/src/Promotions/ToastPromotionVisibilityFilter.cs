/*
 * Decides whether a promotion may be shown as a toast. It must not have been presented yet, must
 * be active and must match the version and edition. For premium users it must also be allowed for
 * premium. The checks stop at the first one that fails.
 */
using System;
using MiraLor.Promotions;

namespace AutoUpdate.Promotions
{
    public class ToastPromotionVisibilityFilter
    {
        public bool Filter(Promotion promotion, Version version, string edition, bool isPremium)
        {
            PromotionVisibilityRules promotionVisibilityRules = new PromotionVisibilityRules();

            return !promotion.IsPresented &&
                promotionVisibilityRules.IsPromotionActive(promotion) &&
                promotionVisibilityRules.IsPromotionVisibleForVersion(promotion, version) &&
                promotionVisibilityRules.IsPromotionVisibleForEdition(promotion, edition) &&
                (!isPremium || promotionVisibilityRules.IsPromotionVisibleForPremium(promotion));
        }
    }
}
