/*
 * Widens a date-time span outward to whole-day boundaries.
 */
using System;
using OfficeSuite.Organizer.Common;

namespace OfficeSuite.Organizer.Controls.ScheduleView
{
	public static class DateTimeSpanExtensions
	{
		public static DateTimeSpan ExpandToFullDays(this Common.DateTimeSpan dateTimeSpan)
		{
			var start = dateTimeSpan.Start.Date;
			var endDate = dateTimeSpan.End.Date;
			// A span that already starts and ends at midnight and covers at least one day is
			// returned unchanged.
			if (start == dateTimeSpan.Start && endDate == dateTimeSpan.End && start < endDate)
			{
				return dateTimeSpan;
			}

			// The end moves up to the next midnight unless it is already midnight. Example: 1 Jan
			// 22:00 to 2 Jan 00:00 becomes 1 Jan 00:00 to 2 Jan 00:00. A zero-length span at
			// midnight stays zero-length.
			long endTicks = dateTimeSpan.End == endDate ? endDate.Ticks : endDate.Ticks + TimeSpan.TicksPerDay;
			var end = new DateTime(Math.Min(endTicks, DateTime.MaxValue.Ticks));

			return new Common.DateTimeSpan(dateTimeSpan.Start.Date, end);
		}
	}
}
