/*
 * Reports whether a configuration holds more than one in-app entry.
 */
using System;
using System.Linq;

namespace OfficeSuite.TagManager.StoreInApp
{
	public static class UwpMultiInAppsConfigurationExtensions
	{
		public static bool HasMultiplePlans(this UwpMultiInAppsConfiguration config)
		{
			return config.InApps.Count() > 1;
		}
	}
}
