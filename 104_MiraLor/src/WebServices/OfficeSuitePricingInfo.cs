/*
 * Maps in-app product ids to pricing plans. For each of the keys "personal", "family" and "home"
 * that has a non-empty id in inApps, that id is looked up in plansInfo.Plans. fallbackInApp is
 * looked up directly, and the currency is copied across.
 */
using System.Collections.Generic;

namespace MiraLor.WebServices
{
    public class OfficeSuitePricingInfo
    {
        public OfficeSuitePricingInfo(PlansInfo plansInfo, IDictionary<string, string> inApps, string fallbackInApp)
        {
            if (inApps.TryGetValue("personal", out string personal) && !string.IsNullOrEmpty(personal))
            {
                // The lookup result is discarded: an id that is absent from Plans gives the
                // default value, so the property stays null. For example, inApps {"personal":"p1"}
                // with no p1 in Plans leaves Personal null.
                _ = plansInfo.Plans.TryGetValue(personal, out var personalPlan);
                Personal = personalPlan;
            }

            if (inApps.TryGetValue("family", out string family) && !string.IsNullOrEmpty(family))
            {
                _ = plansInfo.Plans.TryGetValue(family, out var familyPlan);
                Family = familyPlan;
            }

            if (inApps.TryGetValue("home", out string home) && !string.IsNullOrEmpty(home))
            {
                _ = plansInfo.Plans.TryGetValue(home, out var homePlan);
                HomeAndBusiness = homePlan;
            }

            if (!string.IsNullOrEmpty(fallbackInApp))
            {
                _ = plansInfo.Plans.TryGetValue(fallbackInApp, out var homePlan);
                Fallback = homePlan;
            }

            Currency = plansInfo.Currency;
        }

        public Plan Personal { get; set; }
        public Plan Family { get; set; }
        public Plan HomeAndBusiness { get; set; }
        public Plan Fallback { get; set; }
        public Currency Currency { get; set; }
    }
}
