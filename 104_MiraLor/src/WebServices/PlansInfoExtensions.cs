/*
 * Helpers over PlansInfo: wrapping it into PdfExtraPricingInfo and picking a default plan.
 */
using System.Collections.Generic;
using System.Linq;

namespace MiraLor.WebServices
{
	public static class PlansInfoExtensions
	{
		public static PdfExtraPricingInfo ToPdfExtraMultiplePlans(this PlansInfo plansInfo, IDictionary<string, string> inApps)
		{
			return new PdfExtraPricingInfo(plansInfo, inApps);
		}

		public static Plan GetPlanWithTrialOrFirst(this PlansInfo plansInfo)
		{
			// With no trial plan the Value is null, so the code falls back to the first plan; an
			// empty Plans throws.
			var plan = plansInfo.Plans.FirstOrDefault(p => p.Value.TrialPeriod != 0).Value;

			if (plan is null)
				plan = plansInfo.Plans.First().Value;

			return plan;
		}
	}
}
