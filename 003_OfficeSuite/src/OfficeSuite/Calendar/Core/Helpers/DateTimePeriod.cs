/*
 * Start and end bounds of a window, as built by CalDateTimeHelper.GetDefaultPeriod.
 */
using Ical.Net.DataTypes;

namespace OfficeSuite.Calendar.Core.Helpers
{
	internal class DateTimePeriod
	{
		public CalDateTime Start { get; set; }

		public CalDateTime End { get; set; }
	}
}
