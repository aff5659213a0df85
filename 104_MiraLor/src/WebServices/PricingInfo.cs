/*
 * Builds the three pricing tiers by translating the fixed keys "personal", "family" and "home"
 * through inApps into product ids, then looking each id up in plansInfo.Plans; a missing key in
 * inApps stops construction.
 */
using System.Collections.Generic;

namespace MiraLor.WebServices
{
    public class PricingInfo
    {
        public PricingInfo(PlansInfo plansInfo, IDictionary<string, string> inApps)
        {
            string productId;

            productId = inApps["personal"];
            Personal = plansInfo.Plans[productId];

            productId = inApps["family"];
            Family = plansInfo.Plans[productId];

            productId = inApps["home"];
            HomeAndBusiness = plansInfo.Plans[productId];
        }

        public Plan Personal { get; set; }

        public Plan Family { get; set; }

        public Plan HomeAndBusiness { get; set; }
    }
}
