/*
 * Maps a pricing plan to the in-app string stored under a fixed key in the supplied dictionary.
 */
namespace MiraLor.Controls.Dialogs.MultiplePlans
{
    using System.Collections.Generic;

    public static class PricingPlanExtensions
    {
        public static string GetInApp(this PricingPlan pricingPlan, IDictionary<string, string> inApps)
        {
            if (pricingPlan == PricingPlan.family)
            {
                return inApps["family"];
            }
            else if (pricingPlan == PricingPlan.home)
            {
                return inApps["home"];
            }
            else
            {
                // Any plan other than family or home falls through to the personal key; a missing
                // key makes the indexer throw KeyNotFoundException.
                return inApps["personal"];
            }
        }
    }
}
