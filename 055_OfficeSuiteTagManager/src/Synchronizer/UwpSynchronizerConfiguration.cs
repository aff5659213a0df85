using System.Collections.Generic;
using OfficeSuite.TagManager.Data.Xml;

namespace OfficeSuite.TagManager.Synchronizer
{
	public class UwpSynchronizerConfiguration
	{
		public UwpSynchronizerConfiguration(bool webUpgradePlanAvailable, IEnumerable<PlanInfo> plans)
		{
			WebUpgradePlanAvailable = webUpgradePlanAvailable;
			// Copying into a new List means later changes to the caller's sequence do not show
			// through Plans. A null plans argument throws here.
			Plans = new List<PlanInfo>(plans);
		}

		public bool WebUpgradePlanAvailable { get; }

		public IEnumerable<PlanInfo> Plans { get; }

		/// <summary>
		/// The flag is off and there are two Personal plans, at levels 0 and 1. The level 1 plan is
		/// marked best value and has no Name. The list is the one copied in the constructor, so it
		/// is not shared with this initializer.
		/// </summary>
		public static UwpSynchronizerConfiguration Default { get; } = new UwpSynchronizerConfiguration(false, new List<PlanInfo>()
		{
			new PlanInfo()
			{
				Level = 0,
				YearlyInApp = "com.quarefen.telrezo.windows.uwp.personal500.yearly",
				MonthlyInApp = "com.quarefen.telrezo.windows.uwp.personal500.monthly",
				Type = "Personal",
			},
			new PlanInfo()
			{
				Level = 1,
				YearlyInApp = "com.quarefen.telrezo.windows.uwp.personalplus2000.yearly",
				MonthlyInApp = "com.quarefen.telrezo.windows.uwp.personalplus2000.monthly",
				IsBestValue = true,
				Type = "Personal",
			},
		});
	}
}
