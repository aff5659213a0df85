using System.Collections.Generic;
using OfficeSuite.TagManager.Data.Xml;

namespace OfficeSuite.TagManager.Synchronizer
{
	/// <summary>
	/// Microsoft Store Synchronizer configuration class
	/// </summary>
	public class MicrosoftStoreSynchronizerConfiguration
	{
		/// <summary>
		/// Microsoft Store Synchronizer Constructor
		/// </summary>
		/// <param name="webUpgradePlanAvailable">WebUpgradePlan Availability</param>
		/// <param name="plans">Plan infos</param>
		public MicrosoftStoreSynchronizerConfiguration(bool webUpgradePlanAvailable,IEnumerable<PlanInfo> plans)
		{
			this.WebUpgradePlanAvailable = webUpgradePlanAvailable;
			// The plans are copied into a new list, so later changes to the source sequence do not
			// show up here.
			this.Plans = new List<PlanInfo>(plans);
		}

		/// <summary>
		/// Whether the WebUpgradePlan flow is available for use
		/// </summary>
		public bool WebUpgradePlanAvailable { get; }

		/// <summary>
		/// Plans
		/// </summary>
		public IEnumerable<PlanInfo> Plans { get; }

		/// <summary>
		/// Default Instance
		/// </summary>
		public static MicrosoftStoreSynchronizerConfiguration Default { get; } =
			new MicrosoftStoreSynchronizerConfiguration(false,
				new List<PlanInfo>()
				{
					new PlanInfo()
					{
						// The levels rank the plans; only the level 1 plan is marked as best
						// value.
						Level = 0,
						YearlyInApp = "com.quarefen.telrezo.windows.uwp.personal500.yearly",
						MonthlyInApp = "com.quarefen.telrezo.windows.uwp.personal500.monthly",
						Type = "Personal"
					},
					new PlanInfo()
					{
						Level = 1,
						YearlyInApp = "com.quarefen.telrezo.windows.uwp.personalplus2000.yearly",
						MonthlyInApp = "com.quarefen.telrezo.windows.uwp.personalplus2000.monthly",
						IsBestValue = true,
						Type = "Personal"
					},
				});
	}
}
