using System.Collections.Generic;
using OfficeSuite.TagManager.Data.Xml;

namespace OfficeSuite.TagManager.Synchronizer
{
	/// <summary>
	/// WPF Configuration class
	/// </summary>
	public class WpfSynchronizerConfiguration
	{
		/// <summary>
		/// WPF Synchronizer Constructor
		/// </summary>
		/// <param name="webUpgradePlanAvailable">WebUpgradePlan Availability</param>
		/// <param name="isTrialEnabled">In App trial Availability</param>
		/// <param name="plans">Plan infos</param>
		public WpfSynchronizerConfiguration(bool webUpgradePlanAvailable, bool isTrialEnabled,
			IEnumerable<PlanInfo> plans)
		{
			this.WebUpgradePlanAvailable = webUpgradePlanAvailable;
			this.IsTrialEnabled = isTrialEnabled;
			// The plans are copied, so the caller's list can change without affecting this
			// configuration.
			this.Plans = new List<PlanInfo>(plans);
		}

		/// <summary>
		/// Default Instance
		/// </summary>
		public static WpfSynchronizerConfiguration Default { get; } =
			new WpfSynchronizerConfiguration(false,
				true,
				new List<PlanInfo>()
				{
					new PlanInfo()
					{
						// The product ids are kept verbatim; they must match the store product ids
						// exactly.
						Level = 0,
						YearlyInApp = "fennovex.telrezo-personal-500.win.yearly.59.88.notrial",
						MonthlyInApp = "fennovex.telrezo-personal-500.win.monthly.4.99.notrial",
						Type = "Personal"
					},
					new PlanInfo()
					{
						Level = 1,
						YearlyInApp = "fennovex.telrezo-personal-drarator-2000.win.yearly.119.88.notrial",
						MonthlyInApp = "fennovex.telrezo-personal-drarator-2000.win.monthly.9.99.notrial",
						IsBestValue = true, 
						Type = "Personal"
					}
				});

		/// <summary>
		/// Whether the WebUpgradePlan flow is available for use
		/// </summary>
		public bool WebUpgradePlanAvailable { get; }

		/// <summary>
		/// Plans
		/// </summary>
		public IEnumerable<PlanInfo> Plans { get; }

		/// <summary>
		/// Whether the In App trial is available
		/// </summary>
		public bool IsTrialEnabled { get; }
	}
}
