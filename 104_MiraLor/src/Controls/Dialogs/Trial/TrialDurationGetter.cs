/*
 * Gets the trial length for a set of in-app ids by fetching their plans from the pricing service
 * and returning the trial period of the plan with a trial, or of the first plan.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MiraLor.WebServices;

namespace MiraLor.Controls.Dialogs.Trial
{
    public class TrialDurationGetter
    {
        private readonly ICheckoutService checkoutService;

        public TrialDurationGetter(ICheckoutService checkoutService)
        {
            this.checkoutService = checkoutService;
        }

        public async Task<int> GetTrialPeriodForSubscription(IEnumerable<string> inApps)
        {
            // The cast throws InvalidCastException when the injected checkout service does not
            // also implement IPricingInfoService.
            IPricingInfoService pricingInfoService = (IPricingInfoService)checkoutService;
            PlansInfo plansInfo = await pricingInfoService.GetPlansInfo(inApps);
            Plan planWithTrialOrFirst = plansInfo.GetPlanWithTrialOrFirst();

            return planWithTrialOrFirst.TrialPeriod;
        }
    }
}
