/*
 * Stateless predicates over a Promotion that PromotionVisibilityFilter combines; each checks one
 * rule and returns true when that rule allows showing the promotion.
 */
using QuareFen.TagManager.Configurations;
using System;
using System.Linq;

namespace MiraLor.Promotions
{
    public class PromotionVisibilityRules
    {
        public bool IsPromotionVisibleForPremium(Promotion promotion)
        {
            return promotion.PromotionGroups.Contains(PromotionGroup.Engage);
        }

        public bool IsPromotionVisibleForVersion(Promotion promotion, Version version)
        {
            // A missing build number or no operator means the promotion has no version limit, so
            // it is visible for every version.
            if (promotion.Payload.BuildNumber == null ||
                promotion.Payload.VisibleIf == ComparisonOperator.None)
            {
                return true;
            }

            return ComparisonOperatorHelper.CompareVersions(version, promotion.Payload.BuildNumber, promotion.Payload.VisibleIf);
        }

        public bool IsPromotionVisibleForEdition(Promotion promotion, string edition)
        {
            bool isVisible = false;
            bool isEditionProvided = !string.IsNullOrWhiteSpace(edition);
            bool isPromotionEditionProvided = !string.IsNullOrWhiteSpace(promotion.Payload.Edition);

            // Blank on both sides matches and blank on exactly one side never matches; otherwise
            // the compare ignores case, e.g. "pro" matches " Pro " because only the promotion side
            // is trimmed.
            if (!isEditionProvided && !isPromotionEditionProvided)
            {
                isVisible = true;
            }
            else if (isEditionProvided && isPromotionEditionProvided)
            {
                isVisible = edition.Equals(promotion.Payload.Edition.Trim(), StringComparison.OrdinalIgnoreCase);
            }
            else
            {
                isVisible = false;
            }

            return isVisible;
        }

        public bool IsPromotionActive(Promotion promotion)
        {
            DateTime currentTime = DateTime.UtcNow;
            // Both bounds are inclusive and are compared against the current UTC time.
            return promotion.ActiveFromUtc <= currentTime && currentTime <= promotion.ActiveToUtc;
        }

        public bool IsMaxCountOfViewsReached(Promotion promotion)
        {
            // A zero or negative maximum means unlimited; otherwise this is true only while
            // CountOfViews is below the cap, e.g. a cap of 3 allows counts 0, 1 and 2.
            return promotion.MaximumCountOfViews <= 0 || promotion.CountOfViews < promotion.MaximumCountOfViews;
        }
    }
}
