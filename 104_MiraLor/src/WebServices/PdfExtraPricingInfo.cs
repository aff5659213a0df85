/*
 * Resolves named roles into plans. Each role in inApps maps to the key of a plan in
 * PlansInfo.Plans, and the constructor stores each resolved plan in a read-only property along
 * with the response currency.
 */
using System.Collections.Generic;

namespace MiraLor.WebServices
{
	public class PdfExtraPricingInfo
	{
		public PdfExtraPricingInfo(PlansInfo plansInfo, IDictionary<string, string> inApps)
		{
			// The "yearly", "oneoff", "ultimatePersonal", "premiumTwoYears" and "premiumThreeYears" roles are required; a missing role or
			// plan throws KeyNotFoundException.
			string yearlyPlanKey = inApps["yearly"];
			Yearly = plansInfo.Plans[yearlyPlanKey];

			string oneOffPlanKey = inApps["oneoff"];
			OneOff = plansInfo.Plans[oneOffPlanKey];

			string ultimatePersonalPlanKey = inApps["ultimatePersonal"];
			UltimatePersonal = plansInfo.Plans[ultimatePersonalPlanKey];

			PremiumTwoYears = plansInfo.Plans[inApps["premiumTwoYears"]];
			PremiumThreeYears = plansInfo.Plans[inApps["premiumThreeYears"]];

			// Both alternative plans are set together or not at all. Both roles must be mapped and
			// both keys must be present in the response; otherwise both properties stay null and
			// HasAlternativePlans is false. YearlyAlternative takes the plan mapped to the
			// "monthly" role.
			if (inApps.TryGetValue("monthly", out var monthlyPlanKey) &&
				inApps.TryGetValue("ultimatePersonalAlternative", out var ultimatePersonalAlternativePlanKey) &&
				plansInfo.Plans.ContainsKey(monthlyPlanKey) &&
				plansInfo.Plans.ContainsKey(ultimatePersonalAlternativePlanKey))
			{
				YearlyAlternative = plansInfo.Plans[monthlyPlanKey];
				UltimatePersonalAlternative = plansInfo.Plans[ultimatePersonalAlternativePlanKey];
			}

			Currency = plansInfo.Currency;
		}

		public Plan Yearly { get; }
		public Plan OneOff { get; }
		public Plan UltimatePersonal { get; }
		public Plan PremiumTwoYears { get; }
		public Plan PremiumThreeYears { get; }
		public Plan YearlyAlternative { get; }
		public Plan UltimatePersonalAlternative { get; }
		public bool HasAlternativePlans => YearlyAlternative != null && UltimatePersonalAlternative != null;
		public Currency Currency { get; }
	}
}
