/*
 * Decides whether one promotion is shown by chaining the checks of PromotionVisibilityRules;
 * because of the && order, a check runs only when every earlier one has passed.
 */
using System;

namespace MiraLor.Promotions
{
    public class PromotionVisibilityFilter
    {
        public bool Filter(Promotion promotion, Version version, string edition, bool isPremium)
        {
            PromotionVisibilityRules visibilitySpecification = new PromotionVisibilityRules();

            if(promotion.DisplayInNotificationPanel &&
                visibilitySpecification.IsPromotionActive(promotion) &&
                visibilitySpecification.IsPromotionVisibleForVersion(promotion, version) &&
                visibilitySpecification.IsPromotionVisibleForEdition(promotion, edition))
            {
                // Premium users see only promotions in the Engage group; non-premium users skip
                // this check.
                if(isPremium && !visibilitySpecification.IsPromotionVisibleForPremium(promotion))
                {
                    return false;
                }
                // True while the view cap is unset or has not yet been hit.
                return visibilitySpecification.IsMaxCountOfViewsReached(promotion);
            }
            return false;
        }
    }
}
