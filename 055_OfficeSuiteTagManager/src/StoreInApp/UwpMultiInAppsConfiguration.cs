/*
 * Wraps a sequence of in-app entries and offers a built-in default.
 */
using System.Collections.Generic;

namespace OfficeSuite.TagManager.StoreInApp
{
	public class UwpMultiInAppsConfiguration
	{
		public UwpMultiInAppsConfiguration(IEnumerable<UwpInAppData> inApps)
		{
			// The sequence is kept as passed, so it is enumerated lazily wherever InApps is read.
			InApps = inApps;
		}

		public IEnumerable<UwpInAppData> InApps { get; set; }

		/// <summary>
		/// Holds three entries, and only the second is highlighted and selected. The instance is
		/// shared and its properties are settable, so changes reach every user of it.
		/// </summary>
		public static UwpMultiInAppsConfiguration DefaultOfficeSuite { get; } = new UwpMultiInAppsConfiguration(new UwpInAppData[]
		{
			new UwpInAppData("msstore.drarator-premium.win.yearly.50.28.7d.trial", "Personal", false, false),
			new UwpInAppData("msstore.drarator-multiuser.win.yearly.59.88.7d.trial", "Family", true, true),
			new UwpInAppData("msstore.drarator-lifetime.win.oneoff.99.99", "HomeAndBusiness", false, false)
		});
	}
}
