/*
 * Fetches plan pricing asynchronously, for several in-app ids at once or for one, with an optional
 * discount code. Only the multi-plan call can ignore global discounts.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MiraLor.WebServices
{
    public interface IPricingInfoService
    {
        Task<PlansInfo> GetPlansInfo(IEnumerable<string> inApps, string discountCode = null, bool ignoresGlobalDiscounts = false);

        Task<Plan> GetPlanInfo(string inApp, string discountCode = null);
    }
}
