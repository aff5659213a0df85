/*
 * Lazily builds the cached descriptor list for the calendar settings, pairing each property name
 * and type with the same default that its interface attribute declares.
 */
using QuareFen.Configuration;
using QuareFen.Configuration.Core.Box;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;

namespace OfficeSuite.Organizer.Configuration
{
	internal partial class IOldCalendarSettingsImpl
	{
		private static List<PropertyInfo> propertyInfos = null;

		public static IEnumerable<PropertyInfo> GetPropertyInfo()
		{
			// The list is built on the first call, and later calls return the same instance.
			if (propertyInfos == null)
			{
				propertyInfos = new List<PropertyInfo>();
				propertyInfos.Add(new PropertyInfo("FirstDayOfWeek", typeof(int), null, new System.ComponentModel.DefaultValueAttribute(-1)));
				// Read as TimeSpan ticks (10,000,000 per second), 288000000000 is 28,800 seconds,
				// or 8 hours; the end value 612000000000 is 17 hours.
				propertyInfos.Add(new PropertyInfo("WorkTimeStartTicks", typeof(long), null, new System.ComponentModel.DefaultValueAttribute((long)288000000000)));
				propertyInfos.Add(new PropertyInfo("WorkTimeEndTicks", typeof(long), null, new System.ComponentModel.DefaultValueAttribute((long)612000000000)));
				propertyInfos.Add(new PropertyInfo("FirstWeekOfYear", typeof(System.Globalization.CalendarWeekRule), null, new System.ComponentModel.DefaultValueAttribute((System.Globalization.CalendarWeekRule)System.Globalization.CalendarWeekRule.FirstDay)));
				// 18000000000 ticks are 1,800 seconds, or 30 minutes.
				propertyInfos.Add(new PropertyInfo("DefaultEventDurationTicks", typeof(long), null, new System.ComponentModel.DefaultValueAttribute((long)18000000000)));
			}
			return propertyInfos;
		}
	}
}
